/*
 * Encrypts and decrypts bytes and strings with an RSA key imported from XML, read either from an
 * XmlReader or from a file whose path may start with "~" to resolve against the web application
 * root. Every load path ends in InternalInitialise, which builds a new provider in the machine key
 * store and imports the key into it. Encrypt and Decrypt refuse to run until that provider exists.
 * The string methods encode text as UTF-16 and carry ciphertext as base64, so Encrypt(string)
 * pairs with Decrypt(string). Dispose clears the provider and returns the instance to its unloaded
 * state.
 */
using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Web;
using System.Security.Permissions;

namespace Mint.Common.Security
{
	/// <summary>
	/// Holds one provider at a time; each later LoadFromXml call replaces the key used by all
	/// following Encrypt and Decrypt calls.
	/// </summary>
	public sealed class RSACryptography : IDisposable
	{
		/// <summary>
		/// Stores the default key container name.
		/// </summary>
		public const string DefaultKeyContainer = "MintRSACrypt";

		/// <summary>
		/// Stores the default value indicating whether the key should be stored in the CSP.
		/// </summary>
		public const bool DefaultPersistKeyInCSP = false;

		/// <summary>
		/// Stores a reference to the cryptographic service provider.
		/// </summary>
		private RSACryptoServiceProvider _cryptoProvider = null;

		/// <summary>
		/// Called when the instance is being garbage collected.
		/// </summary>
		~RSACryptography()
		{
			// Runs the same cleanup as an explicit Dispose call when the finalizer runs.
			Dispose();
		}

		/// <summary>
		/// Initialises a new instance of the <see cref="RSACryptography" /> class.
		/// </summary>
		public RSACryptography()
		{
		}

		/// <summary>
		/// Initialises a new instance of the <see cref="RSACryptography" /> class.
		/// </summary>
		/// <param name="filePath">The path to the file to create the RSA key container from.  The file should be a valid RSA key XML file and can be created using the rsakeycreate.exe tool.</param>
		public RSACryptography(string filePath)
		{
			// Fails with the same exceptions as LoadFromXml(string) if the file is missing or does
			// not hold valid key XML.
			LoadFromXml(filePath);
		}

		/// <summary>
		/// Initialises a new instance of the <see cref="RSACryptography" /> class.
		/// </summary>
		/// <param name="providerXml">An XML reader providing the RSA key container XML.  This XML should be a valid RSA key XML, created using the rsakeycreate.exe tool.</param>
		public RSACryptography(XmlReader providerXml)
		{
			LoadFromXml(providerXml);
		}

		/// <summary>
		/// Decrypts the specified data.
		/// </summary>
		/// <param name="data">The data to decrypt.</param>
		/// <returns>Returns a byte array containing the decrypted data.</returns>
		public byte[] Decrypt(byte[] data)
		{
			// Throws InvalidOperationException before any key has been loaded; this is the only
			// exception that leaves the method.
			EnsureCanUseCrypto();

			// Return null data if the decryption fails
			byte[] decryptedData = null;
			// Any failure yields null instead of an exception, including a null array, ciphertext
			// made with another key, or a key loaded without its private part.
			try
			{
				// false selects PKCS#1 v1.5 padding, which matches the padding Encrypt uses.
				decryptedData = _cryptoProvider.Decrypt(data, false);
			}
			catch
			{
			}
			return decryptedData;
		}

		/// <summary>
		/// Decrypts the specified data.
		/// </summary>
		/// <param name="data">The data to decrypt.</param>
		/// <returns>Returns a string containing the data.</returns>
		public string Decrypt(string data)
		{
			EnsureCanUseCrypto();

			if(data == null)
				throw new ArgumentNullException("data", "The data to decrypt cannot be null.");

			string decryptedString = null;

			// Invalid base64 and failed decryption both end here with null returned, as does the
			// null that Decrypt(byte[]) returns on failure, since GetString rejects it.
			try
			{
				// Convert the data from base64 and decrypt the byte array
				byte[] dataBytes = Convert.FromBase64String(data);
				byte[] decryptedData = Decrypt(dataBytes);

				// Convert the decrypted data back into a string
				decryptedString = new UnicodeEncoding().GetString(decryptedData);
			}
			catch
			{
			}
			return decryptedString;
		}

		/// <summary>
		/// Encrypts the specified data.
		/// </summary>
		/// <param name="data">The data to encrypt.</param>
		/// <returns>Returns a byte array containing the encrypted data.</returns>
		public byte[] Encrypt(byte[] data)
		{
			EnsureCanUseCrypto();

			byte[] encData = null;
			try
			{
				// PKCS#1 v1.5 padding limits input to the modulus length minus 11 bytes: a
				// 1024-bit key accepts at most 128 - 11 = 117 bytes, and longer input raises
				// CryptographicException.
				encData = _cryptoProvider.Encrypt(data, false);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return encData;
		}

		/// <summary>
		/// Encrypts the specified data.
		/// </summary>
		/// <param name="data">The data to encrypt.</param>
		/// <returns>Returns a base64 string containing the encrypted data.</returns>
		public string Encrypt(string data)
		{
			EnsureCanUseCrypto();

			string encString = null;
			// Convert the string to a byte array 
			UnicodeEncoding unicode = new UnicodeEncoding();
			// UTF-16 takes two bytes per character, so a 1024-bit key fits at most 58 characters
			// (116 of the 117 bytes); a null string throws ArgumentNullException here.
			byte[] dataBytes = unicode.GetBytes(data);

			// Encrypt it.
			byte[] encData = Encrypt(dataBytes);

			// Base 64 encode it
			if(encData != null)
				encString = Convert.ToBase64String(encData);

			return encString;
		}

		/// <summary>
		/// Initialises the RSA key container from the specified XML reader.  This method uses the <see cref="RSACryptography.DefaultKeyContainer" /> and <see cref="RSACryptography.DefaultPersistKeyInCSP" /> defaults.
		/// </summary>
		/// <param name="providerXml">An XmlReader containing the XML for the RSA key.</param>
		public void LoadFromXml(XmlReader providerXml)
		{
			InternalInitialise(providerXml, DefaultKeyContainer, DefaultPersistKeyInCSP);
		}

		/// <summary>
		/// Initialises the RSA key container from the specified XML reader.
		/// </summary>
		/// <param name="providerXml">An XmlReader containing the XML for the RSA key.</param>
		/// <param name="containerName">The name of the RSA key container to load the key into.</param>
		/// <param name="persistKey">A value indicating whether the key should be persisted into the container.</param>
		public void LoadFromXml(XmlReader providerXml, string containerName, bool persistKey)
		{
			InternalInitialise(providerXml, containerName, persistKey);
		}

		/// <summary>
		/// Initialises the RSA key container from the specified RSA key file.  This method uses the <see cref="RSACryptography.DefaultKeyContainer" /> and <see cref="RSACryptography.DefaultPersistKeyInCSP" /> defaults.
		/// </summary>
		/// <param name="filePath">An path to a file containing a valid RSA key.</param>
		public void LoadFromXml(string filePath)
		{
			LoadFromXml(filePath, DefaultKeyContainer, DefaultPersistKeyInCSP);
		}

		/// <summary>
		/// Initialises the RSA key container from the specified RSA key file.
		/// </summary>
		/// <param name="filePath">An path to a file containing a valid RSA key.</param>
		/// <param name="containerName">The name of the RSA key container to load the key into.</param>
		/// <param name="persistKey">A value indicating whether the key should be persisted into the container.</param>
		public void LoadFromXml(string filePath, string containerName, bool persistKey)
		{
			// A leading "~" is resolved to a physical path: "~/keys/rsa.xml" becomes
			// "/keys/rsa.xml", which MapPath maps from the site root. Any exception raised in this
			// block, including the web-only one and one from a null filePath, is replaced by the
			// ConfigurationException in the catch.
			try
			{
				// Setup a valid path from the file reference.
				if(filePath.StartsWith("~") && HttpContext.Current != null)
				{
					filePath = filePath.Substring(1);
					filePath = HttpContext.Current.Server.MapPath(filePath);
				}
				else if(filePath.StartsWith("~") && HttpContext.Current == null)
				{
					throw new ConfigurationException("The \"~\" prefix for the \"CryptoKeyFile\" attribute may only be used within Web applications.");
				}
			}
			catch
			{
				throw new ConfigurationException("The \"CryptoKeyFile\" application configuration entity is invalid.");
			}

			FileIOPermission readPermission = new FileIOPermission(FileIOPermissionAccess.Read, filePath);
			// Paths without "~" are used as given, so a relative path resolves against the
			// process's current directory.
			if(!File.Exists(filePath))
				throw new FileNotFoundException("A valid file must be provided to initialise this class.", filePath);

			FileStream fs = null;
			XmlTextReader xmlReader = null;
			// The finally closes the reader before the stream it reads, whether InternalInitialise
			// succeeds or throws, and the bare rethrow passes the original exception on.
			try
			{
				// Create the file stream from the file
				fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read);

				// Create an XML reader from the file stream
				xmlReader = new XmlTextReader(fs);

				// Initialise the crypto class from the XML reader
				InternalInitialise(xmlReader, containerName, persistKey);
			}
			catch
			{
				throw;
			}
			finally
			{
				if(xmlReader != null)
					xmlReader.Close();

				if(fs != null)
					fs.Close();
			}
		}

		/// <summary>
		/// Ensures that the decryption/encryption operations can be performed.
		/// </summary>
		private void EnsureCanUseCrypto()
		{
			// Every public Encrypt and Decrypt overload calls this first, so an unloaded or
			// disposed instance fails with InvalidOperationException rather than
			// NullReferenceException.
			if(_cryptoProvider == null)
				throw new InvalidOperationException("The cryptographic provider has not been initialised.");
		}

		/// <summary>
		/// Initialise the crypto class from the specified XmlReader.
		/// </summary>
		/// <param name="providerXml">An XmlReader containing the key XML details.</param>
		/// <param name="containerName">The name of the RSA key container to store the RSA details.</param>
		/// <param name="persistKey">A value indicating whether the key should be persisted to the specified container.</param>
		private void InternalInitialise(XmlReader providerXml, string containerName, bool persistKey)
		{
			// Read the key XML into an XmlDocument and get the raw XML
			XmlDocument doc = new XmlDocument();
			// Loading into an XmlDocument reads the whole key document from the reader, and
			// OuterXml then gives the string form that FromXmlString takes.
			doc.Load(providerXml);
			string keyXml = doc.OuterXml;

			// Create a CspParameters instance that uses the machine key store
			CspParameters cspParams = new CspParameters();
			// UseMachineKeyStore keeps the key in the machine store rather than the current user's
			// store.
			cspParams.Flags = CspProviderFlags.UseMachineKeyStore;

			_cryptoProvider = new RSACryptoServiceProvider(cspParams);

			// Lock the provider and initialise from the XML
			lock(_cryptoProvider)
			{
				// PersistKeyInCsp is set before the import; when false, the key container is
				// removed once the provider is cleared.
				_cryptoProvider.PersistKeyInCsp = persistKey;
				// A public-only key is accepted here; it allows Encrypt, but every Decrypt then
				// returns null.
				_cryptoProvider.FromXmlString(keyXml);
			}
		}

		/// <summary>
		/// Cleans up any managed resources used by this instance.
		/// </summary>
		public void Dispose()
		{
			// Clear releases the provider's key and handles. Nulling the field makes later calls
			// fail in EnsureCanUseCrypto, and a second Dispose does nothing more.
			if(_cryptoProvider != null)
				_cryptoProvider.Clear();

			_cryptoProvider = null;
		}
	}
}
