/*
 * Wraps one Type, and optionally one instance of exactly that type, to look up, read, write and
 * invoke public members by name. Property lookups go through a lazily created case-insensitive
 * table keyed by name. GetCachedProperty fills it one name at a time, GetProperties fills it all
 * at once, and GotAllProperties records the latter. Value reads, writes and method calls act on
 * Instance, so it must be set first, through the two-argument constructor or the property.
 * SetPropertyValue with a target instance swaps Instance around a single write. Method lookups go
 * into a second table keyed by parameter types plus name.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Reflection;

namespace Mint.Common
{
	/// <summary>
	/// Provides easy-to-use helper methods for reflecting on class instances.
	/// </summary>
	public sealed class ReflectionHelper : IDisposable
	{
		/// <summary>
		/// Initialises a new instance of the <see cref="ReflectionHelper" /> class.
		/// </summary>
		/// <param name="reflectedType">The type being reflected by an instance.  This should not be null.</param>
		public ReflectionHelper(Type reflectedType)
		{
			_reflectedType = reflectedType;
		}

		/// <summary>
		/// Initialises a new instance of the <see cref="ReflectionHelper" /> class.
		/// </summary>
		/// <param name="reflectedType">The type being reflected by the instance.  This should not be null.</param>
		/// <param name="instance">The instance of the specified type.  This should not be null.</param>
		public ReflectionHelper(Type reflectedType, object instance)
		{
			_reflectedType = reflectedType;
			// Assigned through the property so the exact-type check runs; that check reads
			// ReflectedType, so the field must be set first.
			Instance = instance;
		}

		/// <summary>
		/// Called when the instance is garbage collected.
		/// </summary>
		~ReflectionHelper()
		{
			Dispose();
		}

		/// <summary>
		/// Gets or sets a value indicating whether the class has retrieved all of the Type properties and stored them into the cache collection.
		/// </summary>
		private bool GotAllProperties
		{
			get
			{
				return _gotAllProperties;
			}
			set
			{
				_gotAllProperties = value;
			}
		}

		/// <summary>
		/// Gets the type being reflected by the instance.
		/// </summary>
		private Type ReflectedType
		{
			get
			{
				return _reflectedType;
			}
		}

		/// <summary>
		/// Gets the cached properties of the type being reflected.
		/// </summary>
		private Hashtable CachedProperties
		{
			get
			{
				if(_cachedPropertyInfo == null)
				{
					// Created on first use; the case-insensitive comparer makes "Name" and "name"
					// the same key.
					_cachedPropertyInfo = CollectionsUtil.CreateCaseInsensitiveHashtable();
				}
				return _cachedPropertyInfo;
			}
		}

		/// <summary>
		/// Gets the cached methods of the type being reflected.
		/// </summary>
		private Hashtable CachedMethods
		{
			get
			{
				if(_cachedMethodInfo == null)
				{
					// The same lazy, case-insensitive kind of table as CachedProperties, filled by
					// InvokeMethod.
					_cachedMethodInfo = CollectionsUtil.CreateCaseInsensitiveHashtable();
				}
				return _cachedMethodInfo;
			}
		}

		/// <summary>
		/// Gets or sets a valid instance of the type being reflected by this instance.
		/// </summary>
		public object Instance
		{
			get
			{
				return _instance;
			}
			set
			{
				// Validate method arguments.
				Validation.ArgumentCheckForNull(value, "Instance");
				// Requires exact type equality, so an instance of a derived class is rejected even
				// though it has every reflected member.
				if(value.GetType() != ReflectedType)
					throw new ArgumentException("The value provided is not of the type '" + ReflectedType.FullName + "'.", "\"Instance\"");

				_instance = value;
			}
		}

		/// <summary>
		/// Determines whether the reflected type contains a method with the specified name.
		/// </summary>
		/// <param name="methodName">The name of the method to lookup.</param>
		/// <returns>Returns a value indicating whether the reflected Type contains the specified method.</returns>
		public bool ContainsMethod(string methodName)
		{
			// Not cached. Type.GetMethod by name alone throws AmbiguousMatchException when the
			// type has several public overloads of that name.
			MethodInfo method = this.ReflectedType.GetMethod(methodName);
			if(method == null)
				return false;

			return true;
		}

		/// <summary>
		/// Determines whether the reflected Type contains a property with the specified name.
		/// </summary>
		/// <param name="name">The name of the property to search for.</param>
		/// <returns>Returns a value indicating whether the Type contains a property with the specified name.</returns>
		public bool ContainsProperty(string name)
		{
			Validation.ArgumentCheckForNull(name, "name");
			// Goes through the cache, so an absent name is stored with a null value (or left out
			// once GetProperties has filled the table) and answers false on later calls without
			// reflection.
			return GetCachedProperty(name) != null;
		}

		/// <summary>
		/// Finds a property on the reflected class that is attributed with an instance of the specified Attribute.
		/// </summary>
		/// <param name="attributeType">The Type of the Attribute definition that should be found.</param>
		/// <returns>Returns a PropertyInfo instance describing a property containing the specified Attribute.</returns>
		public PropertyInfo FindPropertyByAttribute(Type attributeType)
		{
			// Checks public properties in the order Type.GetProperties returns them, counting
			// inherited attributes, and stops at the first match; null when none has the
			// attribute.
			PropertyInfo[] properties = this.ReflectedType.GetProperties();

			foreach(PropertyInfo property in properties)
			{
				object[] attributes = property.GetCustomAttributes(attributeType, true);
				if(attributes != null && attributes.Length > 0)
					return property;
			}

			// We failed yet again!
			return null;
		}

		/// <summary>
		/// Gets the cached PropertyInfo instance for the specified property.  If it does not exist in the cache, it is added.
		/// </summary>
		/// <param name="propertyName">The name of the property to retrieve from the cache.</param>
		/// <returns>Returns the PropertyInfo instance for the specified property.</returns>
		private PropertyInfo GetCachedProperty(string propertyName)
		{
			// Validate method arguments
			Validation.ArgumentCheckForNull(propertyName, "propertyName");

			PropertyInfo property = null;

			// ContainsKey tests only the key, so a null cached for a missing property comes back
			// as null. Because keys ignore case, the first spelling looked up fixes the entry for
			// every casing of that name. Once GetProperties has filled the table, a name not in it
			// names no property and is not added, so GetProperties never lists a null.
			if(CachedProperties.ContainsKey(propertyName))
			{
				property = (PropertyInfo) CachedProperties[propertyName];
			}
			else if(!GotAllProperties)
			{
				// Matches public properties ignoring case, as the table does, and throws
				// AmbiguousMatchException when more than one has that name.
				property = this.ReflectedType.GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.IgnoreCase);
				CachedProperties.Add(propertyName, property);
			}

			return property;
		}

		/// <summary>
		/// Gets the PropertyInfo instances for all of the properties on the reflected type.
		/// </summary>
		/// <returns>Returns an array of PropertyInfo instances containing the properties.</returns>
		public PropertyInfo[] GetProperties()
		{
			// The properties for the Type.
			PropertyInfo[] properties = null;

			// Check whether all of the properties have already been retrieved.
			if(GotAllProperties)
			{
				// Built from the cache, so the order is the hashtable's order, not the order
				// Type.GetProperties returns.
				properties = new PropertyInfo[CachedProperties.Count];
				int index = 0;
				foreach(DictionaryEntry entry in CachedProperties)
				{
					properties[index++] = entry.Value as PropertyInfo;
				}
			}
			else
			{
				// The cache may need to be flushed.
				if(CachedProperties.Count > 0)
					CachedProperties.Clear();

				// Get the property information from the class.
				properties = this.ReflectedType.GetProperties();
				// Entries from earlier single lookups were cleared above, so each name is added
				// once. Two public properties whose names differ only by case, such as Id and ID,
				// make Add throw ArgumentException.
				for(int i = 0 ; i < properties.Length ; i++)
				{
					CachedProperties.Add(properties[i].Name, properties[i]);
				}
				// Set only after every property is in the table, so if an Add throws, the next
				// call clears the table and rebuilds it from scratch.
				GotAllProperties = true;
			}

			return properties;
		}

		/// <summary>
		/// Gets the PropertyInfo instance describing the specified property for the reflected Type.
		/// </summary>
		/// <param name="propertyName">The name of the property to retrieve from the reflected Type.</param>
		/// <returns>Returns a PropertyInfo instance describing the specified property.</returns>
		public PropertyInfo GetProperty(string propertyName)
		{
			return GetCachedProperty(propertyName);
		}

		/// <summary>
		/// Gets the value of the specified reflected property.
		/// </summary>
		/// <param name="propertyName">The name of the property to retrieve.</param>
		/// <returns>Returns the value of the specified property.</returns>
		public object GetPropertyValue(string propertyName)
		{
			// Validate method arguments.
			Validation.ArgumentCheckForNull(Instance, "Instance");
			// Resolved through the cache, so this lookup also seeds the cache for later calls.
			PropertyInfo property = GetCachedProperty(propertyName);
			if(property == null)
				throw new ArgumentOutOfRangeException("propertyName", propertyName, string.Format("The property does not exist within the '{0}' class.", this.ReflectedType.FullName));

			// Get the value from the class instance
			return property.GetValue(Instance, null);
		}

		/// <summary>
		/// Gets the value of the specified reflected property as a string.
		/// </summary>
		/// <param name="propertyName">The name of the property to retrieve.</param>
		/// <returns>Returns the value of the specified property as a string value.</returns>
		public string GetPropertyValueAsString(string propertyName)
		{
			string propertyValue = null;
			Type stringType = typeof(string);

			// Get the value of the specified property.
			object value = GetPropertyValue(propertyName);
			Type propertyType = GetCachedProperty(propertyName).PropertyType;
			
			if(propertyType == stringType)
			{
				propertyValue = (string)value;
			}
			else
			{
				// Get the property as a string.
				TypeConverter converter = TypeDescriptor.GetConverter(propertyType);
				if(converter.CanConvertTo(stringType))
				{
					propertyValue = (string)converter.ConvertTo(value, stringType);
				}
				else
				{
					throw new InvalidCastException("The reflected property '" + propertyName + "' cannot be converted to a string. Please create an appropriate TypeConverter.");
				}
			}
			return propertyValue;
		}

		/// <summary>
		/// Gets the value of the specified reflected property as a string.
		/// </summary>
		/// <param name="propertyName">The name of the property to retrieve.</param>
		/// <param name="defaultValue">The default value if the reflected property is empty.</param>
		/// <returns>Returns the value of the specified property as a string value.</returns>
		public string GetPropertyValueAsString(string propertyName, string defaultValue)
		{
			string propertyValue = GetPropertyValueAsString(propertyName);
			// Null and zero-length results both fall back to defaultValue; a whitespace-only
			// string does not.
			if(propertyValue == null || propertyValue.Length == 0)
				propertyValue = defaultValue;

			return propertyValue;
		}

		/// <summary>
		/// Gets the PropertyInfo instances for all of the simple properties on the reflected type.
		/// </summary>
		/// <returns>Returns an array of PropertyInfo instances containing the properties.</returns>
		public PropertyInfo[] GetSimpleProperties()
		{
			// Get the PropertyInfo objects.
			PropertyInfo[] properties = GetProperties();
			ArrayList simpleProperties = new ArrayList();

			// Find simple types (ie. primitive types such as int, float, decimal) and append them to the ArrayList
			for(int i = 0 ; i < properties.Length ; i++)
			{
				Type propertyType = properties[i].PropertyType;
				// IsValueType covers primitives, enums and structs such as decimal, DateTime and
				// Guid, so all of these count as simple; strings and other classes do not.
				if(propertyType.IsValueType || propertyType.IsPrimitive)
					simpleProperties.Add(properties[i]);
			}

			// Create an array of PropertyInfo instances and return it
			PropertyInfo[] simplePropertyArray = new PropertyInfo[simpleProperties.Count];
			// With no matches, the result is an empty array rather than null.
			if(simpleProperties.Count > 0)
				simpleProperties.CopyTo(simplePropertyArray);
			return simplePropertyArray;
		}

		/// <summary>
		/// Determines whether the reflected Type implements a particular interface.
		/// </summary>
		/// <param name="interfaceType">The Type of interface to check for.</param>
		/// <returns>Returns a value indicating whether the Type implements the specified interface.</returns>
		public bool ImplementsInterface(Type interfaceType)
		{
			// IsAssignableFrom is also true when interfaceType is a base class of ReflectedType or
			// the type itself, so passing a class tests inheritance.
			return interfaceType.IsAssignableFrom(ReflectedType);
		}

		/// <summary>
		/// Invokes the specified method on the reflected instance.
		/// </summary>
		/// <param name="method">The name of the method to invoke.</param>
		/// <returns>Returns any object returned by the invoked method.</returns>
		public object InvokeMethod(string method)
		{
			// The null reaches the params overload as a null array, which is replaced with an
			// empty one to look up the parameterless overload.
			return InvokeMethod(method, null);
		}

		/// <summary>
		/// Invokes the specified method on the reflected instance.
		/// </summary>
		/// <param name="method">The name of the method to invoke.</param>
		/// <param name="parameters">An array of objects containing method parameters.</param>
		/// <returns>Returns any object returned by the invoked method.</returns>
		public object InvokeMethod(string method, params object[] parameters)
		{
			if(parameters == null)
				parameters = new object[]{};

			Type[] paramTypes = new Type[parameters.Length];
			if(parameters.Length > 0)
			{
				for(int i = 0 ; i < parameters.Length ; i++)
				{
					// Parameter types come from the runtime types of the arguments, so a null
					// argument throws NullReferenceException here.
					paramTypes[i] = parameters[i].GetType();
				}
			}

			// Get the method from the reflected type.
			MethodInfo methodInfo = null;

			// Find the method info from the cache.
			object[] keyValues = new object[paramTypes.Length + 1];
			if(paramTypes.Length > 0)
			{
				paramTypes.CopyTo(keyValues,0);
			}
			// The key lists the argument types and then the name, joined into one string so that
			// equal calls share it: InvokeMethod("Format", 1, "a") gives
			// "System.Int32;System.String;Format".
			keyValues[keyValues.Length - 1] = method;
			string key = string.Join(";", keyValues);
			
			if(CachedMethods.ContainsKey(key))
			{
				methodInfo = CachedMethods[key] as MethodInfo;
			}
			else
			{
				// Get the method from the reflected type, ignoring case as the table does.
				methodInfo = this.ReflectedType.GetMethod(method, BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static | BindingFlags.IgnoreCase, null, paramTypes, null);
				// The method found, or null when no public overload fits those types, is added
				// under that key.
				CachedMethods.Add(key, methodInfo);
			}

			if(methodInfo == null)
				throw new MissingMethodException(this.ReflectedType.FullName, method);

			// Execute the method.
			return methodInfo.Invoke(Instance, parameters);
		}

		/// <summary>
		/// Invokes the ToString method on the reflected instance.
		/// </summary>
		/// <returns></returns>
		public string InvokeToString(params object[] parameters)
		{
			// The cast needs the invoked overload to return a string; with no arguments this calls
			// the reflected type's public ToString().
			return (string)InvokeMethod("ToString", parameters);
		}

		/// <summary>
		/// Sets the value of the specified reflected property.
		/// </summary>
		/// <param name="propertyName">The name of the property to set.</param>
		/// <param name="value">The value of the property.</param>
		public void SetPropertyValue(string propertyName, object value)
		{
			// Validate method arguments.
			Validation.ArgumentCheckForNull(Instance, "Instance");

			// Get the cached property info.
			PropertyInfo property = GetCachedProperty(propertyName);
			
			// A name that is not found gives a null PropertyInfo, which is passed to the overload
			// below and meets its null-argument check.
			SetPropertyValue(property, value);
		}

		/// <summary>
		/// Sets the value of the specified reflected property.
		/// </summary>
		/// <param name="property">The PropertyInfo instance to set the property with.</param>
		/// <param name="value">The value of the property.</param>
		public void SetPropertyValue(PropertyInfo property, object value)
		{
			// Validate method arguments.
			Validation.ArgumentCheckForNull(property, "property");
			
			// Set the value of the property.
			property.SetValue(Instance, value, null);
		}

		/// <summary>
		/// Sets the specified property with the specified value on the specified Type instance.
		/// </summary>
		/// <param name="targetInstance">The Type instance that should have its property set.</param>
		/// <param name="propertyName">The name of the property that should be set.</param>
		/// <param name="value">The value of the property.</param>
		public void SetPropertyValue(object targetInstance, string propertyName, object value)
		{
			// Validate method arguments
			Validation.ArgumentCheckForNull(targetInstance, "targetInstance");
			Validation.ArgumentCheckForNull(propertyName, "propertyName");

			// Uses the same exact type match as the Instance setter, which the swap below also
			// goes through.
			if(targetInstance.GetType() != ReflectedType)
				throw new System.InvalidOperationException("The 'targetInstance' must be the same type as the 'ReflectedType' property.");

			// Store the original instance on the stack.
			object originalInstance = Instance;

			// Set the instance to the target instance.
			Instance = targetInstance;

			try
			{
				// Call the core method.
				SetPropertyValue(propertyName, value);
			}
			finally
			{
				// Restore the original instance, even when the write throws.
				_instance = originalInstance;
			}
		}

		/// <summary>
		/// Cleans up any resources being used by the instance.
		/// </summary>
		public void Dispose()
		{
			// Clear cached values.
			if(_cachedPropertyInfo != null && _cachedPropertyInfo.Count > 0)
				_cachedPropertyInfo.Clear();

			if(_cachedMethodInfo != null && _cachedMethodInfo.Count > 0)
				_cachedMethodInfo.Clear();

			// Clean up references.
			_cachedPropertyInfo = null;
			_cachedMethodInfo = null;
			// After this the helper holds no type, so members that reflect on ReflectedType throw
			// NullReferenceException.
			_reflectedType = null;
			_instance = null;
		}

		/// <summary>
		/// Stores a value indicating whether the class has retrieved all the properties for the Type.
		/// </summary>
		private bool _gotAllProperties = false;

		/// <summary>
		/// Stores a cache of Type definition data.
		/// </summary>
		private Hashtable _cachedPropertyInfo;

		/// <summary>
		/// Stores a cache of Method information.
		/// </summary>
		private Hashtable _cachedMethodInfo;

		/// <summary>
		/// Stores a reference to the Type being reflected.
		/// </summary>
		private Type _reflectedType;

		/// <summary>
		/// Stores a reference to the instance being examined.
		/// </summary>
		private object _instance;
	}
}
