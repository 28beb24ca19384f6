using System;
using System.Data;
using System.Web;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Publishing.WebControls;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Principal;
using Microsoft.SharePoint.Publishing;

namespace PelmeTro.SPP.SharePoint.Integration
{
    /// <summary>
    /// SharePoint Engine Class
    /// </summary>
    /// <remarks>
    /// Purpose: Save data to SharePoint (using SPList)
    /// </remarks>
    public abstract class Engine : IDisposable
    {

        #region "Private Variables"

        // One Engine per request, kept with the request: it holds the id of that request's site collection.
        private static Engine _eng
        {
            get { return HttpContext.Current == null ? null : HttpContext.Current.Items[typeof(Engine)] as Engine; }
            set { HttpContext.Current.Items[typeof(Engine)] = value; }
        }

        private string[] _skipFields = new string[] { };

        private Guid _siteID = Guid.Empty;

        #endregion "Private Variables"

        #region "Constructor"

        /// <summary>
        /// Class Constructor Method
        /// </summary>
        public Engine()
        {
            _siteID = SPContext.Current.Site.ID;   
        }
        #endregion

        #region ".Reset()"

        /// <summary>
        /// Method that resets(clears) the class
        /// </summary>
        /// <example>
        /// engine.Reset();
        /// </example>
        /// <remarks>
        /// This method resets the classes properties/variables back to their default values.
        /// </remarks>
        public static void Reset()
        {
            /// Clear Properties
            if (_eng != null)
            {
                _eng.Dispose();
                _eng = null;
            }
        }
        #endregion ".Reset()"

        #region ".NavBack()"

        public void NavBack()
        {
            SPUtility.Redirect("../", SPRedirectFlags.CheckUrl | SPRedirectFlags.RelativeToLayoutsPage, HttpContext.Current);
        }

        #endregion ".NavBack()"

        #region ".Create()"

        /// <summary>
        /// Engine method that instantiates the Singleton Engine Class.
        /// </summary>
        /// <example>
        /// Engine.Create().MethodName;
        /// </example>
        /// <remarks>
        /// This method is accessible from outside the class
        /// </remarks>
        public static Engine Create()
        {
            if (_eng == null) { _eng = new EngineStart(); }

            return _eng;
        }
        #endregion ".Create()"

        #region "Private Methods"

        #region ".getSPType()"

        /// <summary>
        /// Function for translating native types into SharePoint internal types
        /// </summary>
        /// <param name="native">Pass in the value of the corrisponding .Net native type</param>
        /// <returns>SPFieldType converted type that is then used to save the value</returns>
        /// <remarks>
        /// This function is internally called only.
        /// </remarks>
        private SPFieldType getSPType(Type native)
        {
            if (native == typeof(Int32)) return SPFieldType.Integer;
            if (native == typeof(Int64)) return SPFieldType.Integer;
            if (native == typeof(Int16)) return SPFieldType.Integer;
            if (native == typeof(Guid)) return SPFieldType.Guid;
            if (native == typeof(Boolean)) return SPFieldType.Boolean;
            if (native == typeof(DateTime)) return SPFieldType.DateTime;
            if (native == typeof(decimal)) return SPFieldType.Number;
            if (native == typeof(Single)) return SPFieldType.Number;
            if (native == typeof(Double)) return SPFieldType.Number;
            return SPFieldType.Text;

        }
        #endregion ".getSPType()"

        #region ".createBaseList()"

        /// <summary>
        /// Create a new SharePoint list
        /// </summary>
        /// <typeparam name="T">The hosting SPDataList passed in by the consumer class must be passed in as this type so it can be instantiated on the list. Also, with the exception of reserved fields, the other properties of the SPDataList will be iterated and added into the new SharePoint list as new columns. Otherwises named fields that are null will not be added</typeparam>
        /// <remarks>
        /// This method is internal only. Used to create a new list with the given name. Column fields are based on object properties. The object is the SPDataList passed in 
        /// </remarks>
        private void createBaseList<T>()
        {
            SPDataList list = (SPDataList)(object)Activator.CreateInstance<T>();
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                try
                {

                    using (SPSite spSite = new SPSite(_siteID))
                    {
                        spSite.RootWeb.AllowUnsafeUpdates = true;
                        Guid g = spSite.RootWeb.Lists.Add(list.ListName, list.Description, SPListTemplateType.CustomGrid);
                        SPList spList = spSite.RootWeb.Lists[g];
                        PropertyInfo[] props = list.GetType().GetProperties();
                        foreach (PropertyInfo p in props)
                        {
                            if (p.CanWrite)
                            {
                                bool bInclude = true;
                                for (int i = 0; i < _skipFields.Length; i++)
                                {
                                    if (_skipFields[i] == p.Name.ToLower()) { bInclude = false; break; }
                                }
                                if (bInclude)
                                {
                                    SPFieldType spType = getSPType(p.PropertyType);
                                    spList.Fields.Add(p.Name, spType, true);
                                }
                            }
                        }
                        spList.Update();
                    }
                }

                catch (Exception)
                {

                    throw;
                }
            });
        }
        #endregion ".createBaseList()"

        #region ".Delete()"

        /// <summary>
        /// Method that permanently deletes an SharePoint list item
        /// </summary>
        /// <typeparam name="T">The hosting SPDataList passed in by the consumer class must be passed in as this type so it can be instantiated on the list</typeparam>
        /// <param name="list">The hosting SPDataList passed in by the consumer class</param>
        /// <remarks>
        /// This method requires the SPDataList have the KeyField specified
        /// </remarks>
        public void Delete<T>(SPDataList list)
        {
            /// Retrieve the unique key/AutoNumber value used for query
            SPListItemCollection returnRecords = null;
            PropertyInfo spInfo = list.GetType().GetProperty(list.KeyField);
            string sValue = spInfo.GetValue(list, null).ToString();
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                /// Find out if list exists:
                try
                {

                    if (this.listExist<T>())
                    {
                        using (SPSite spSite = new SPSite(_siteID))
                        {
                            /// Delete the desired record
                            SPList spList = spSite.RootWeb.Lists[list.ListName];
                            string strCaml = string.Format("<Where><Eq><FieldRef Name='{0}'/><Value Type='Text'>{1}</Value></Eq></Where>", System.Security.SecurityElement.Escape(list.KeyField), System.Security.SecurityElement.Escape(sValue));
                            SPQuery spQuery = new SPQuery();
                            spQuery.Query = strCaml;
                            returnRecords = spList.GetItems(spQuery);
                            if (returnRecords.Count > 0)
                            {
                                spList.ParentWeb.AllowUnsafeUpdates = true;
                                spList.AllowDeletion = true;
                                returnRecords[0].Delete();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            });
        }
        #endregion ".Delete()"

        #region ".UpdateField()"

        /// <summary>
        /// Method that updates a field value of an SharePoint list item
        /// </summary>
        /// <typeparam name="T">The hosting SPDataList passed in by the consumer class must be passed in as this type so it can be instantiated on the list</typeparam>
        /// <param name="sField">Column name</param>
        /// <param name="oldValue">Current Value</param>
        /// <param name="newValue">New Value</param>
        /// 
        public void UpdateField<T>(string sField, string oldValue, string newValue)
        {
            SPListItemCollection returnRecords = null;
            SPDataList list = (SPDataList)(object)Activator.CreateInstance<T>();
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                /// Find out if list exists:
                try
                {

                    if (this.listExist<T>())
                    {
                        using (SPSite spSite = new SPSite(_siteID))
                        {
                            SPList spList = spSite.RootWeb.Lists[list.ListName];
                            string strCaml = string.Format("<Where><Eq><FieldRef Name='{0}'/><Value Type='Text'>{1}</Value></Eq></Where>", System.Security.SecurityElement.Escape(sField), System.Security.SecurityElement.Escape(oldValue));
                            SPQuery spQuery = new SPQuery();
                            spQuery.Query = strCaml;
                            returnRecords = spList.GetItems(spQuery);
                            if (returnRecords.Count > 0)
                            {
                                spList.ParentWeb.AllowUnsafeUpdates = true;
                                spList.AllowDeletion = true;
                                returnRecords[0][sField] = newValue;
                                returnRecords[0].Update();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            });
        }
        #endregion ".UpdateField()"

        #region ".listExist()"

        /// <summary>
        /// Determines if SharePoint list exists.
        /// </summary>
        /// <typeparam name="T">The hosting SPDataList passed in by the consumer class must be passed in as this type so it can be instantiated on the list</typeparam>
        /// <returns>Boolean value representing whether or not the SharePoint list exists. True = exists and can be read from or added too. False = list does not exist and must be created first.</returns>
        /// <remarks>
        /// This method is internally called only.
        /// </remarks>
        private bool listExist<T>()
        {
            bool bFound = false;
            try
            {
                SPDataList list = (SPDataList)(object)Activator.CreateInstance<T>();
                SPSecurity.RunWithElevatedPrivileges(delegate()
                {
                    try
                    {
                        using (SPSite spSite = new SPSite(_siteID))
                        {
                            SPList spList = spSite.RootWeb.Lists[list.ListName];
                            bFound = true;
                        }
                    }
                    catch (Exception)
                    {
                        bFound = false;
                    }
                });
            }
            catch (Exception)
            {
                throw;
            }
            return bFound;
        }
        #endregion ".listExist()"

        #endregion "Private Methods"

        #region "Public Methods"

        #region ".Save"

        /// <summary>
        /// Saves the record to Share List
        /// </summary>
        /// <typeparam name="T">Provides a Type to the object</typeparam>
        /// <param name="list">SPDataList object is passed in as parameter. Parameter object type must directly inherite from SPDataList abstract type</param>
        /// <remarks>
        /// This method first determines if the unque record exists in the list. If the record exists in the SharePoint list, the record will be updated instead of added.
        /// </remarks>
        /// 
        public void Save<T>(SPDataList list)
        {
            /// This function adds new record / updates existing one based on public property KeyField
            try
            {
                PropertyInfo spInfo = list.GetType().GetProperty(list.KeyField);
                string sValue = spInfo.GetValue(list, null).ToString();
                SPListItemCollection outitems = null;
                if (this.RecordExists<T>(list.KeyField, sValue, out outitems))
                {
                    /// Update Record
                    this.updateRecord<T>(list, list.KeyField, sValue);
                }
                else
                {
                    /// Add a New Record (Try create a new list if it does not exist)
                    if (!this.listExist<T>()) { this.createBaseList<T>(); }
                    this.addRecord<T>(list);
                }
            }

            catch (Exception)
            {

                throw;
            }
        }

        #endregion ".Save"

        #region ".RecordExists()"

        /// <summary>
        /// Determines if the specified record already exists in the SharePoint list
        /// </summary>
        /// <typeparam name="T">The hosting SPDataList passed in by the consumer class must be passed in as this type so it can be instantiated on the list</typeparam>
        /// <param name="sKey">The Key to check for. Typically Microsoft.SharePoint.SPDataList.KeyField could be passed in for this value.</param>
        /// <param name="sValue">The value associated with the Key parameter. Typically the value of the current classes KeyField property could be passed in for this value.</param>
        /// <param name="records">Out parameter that stores the SPListItemCollection</param>
        /// <returns>Boolean value indicating if record exists in the SharePint list. True = record already exists. False = record does not exist.</returns>
        public bool RecordExists<T>(string sKey, string sValue, out SPListItemCollection records)
        {
            SPListItemCollection returnRecords = null;
            SPDataList list = (SPDataList)(object)Activator.CreateInstance<T>();
            bool ret = false;
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                try
                {

                    if (this.listExist<T>())
                    {
                        using (SPSite spSite = new SPSite(_siteID))
                        {
                            SPList spList = spSite.RootWeb.Lists[list.ListName];
                            string strCaml = string.Format("<Where><Eq><FieldRef Name='{0}'/><Value Type='Text'>{1}</Value></Eq></Where>", System.Security.SecurityElement.Escape(sKey), System.Security.SecurityElement.Escape(sValue));
                            SPQuery spQuery = new SPQuery();
                            spQuery.Query = strCaml;
                            returnRecords = spList.GetItems(spQuery);
                            if (returnRecords.Count == 0) { ret = false; } else { ret = true; }
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            });
            records = returnRecords;
            return ret;
        }
        #endregion ".RecordExists()"

        #region ".readRecord()"

        /// <summary>
        /// Method for retrieving a specific record from the SPDataList
        /// </summary>
        /// <typeparam name="T">The hosting SPDataList passed in by the consumer class must be passed in as this type so it can be instantiated on the list</typeparam>
        /// <param name="sKey">The Key to check for. Typically Microsoft.SharePoint.SPDataList.KeyField could be passed in for this value.</param>
        /// <param name="sValue">The value associated with the Key parameter. Typically the value of the current classes KeyField property could be passed in for this value.</param>
        /// <returns>Object cast from SharePoint list record of the sent in type</returns>
        /// <remarks>
        /// This method requires the current SPDataList class KeyField be set
        /// </remarks>
        public T readRecord<T>(string sKey, string sValue)
        {
            object retObj = default(T);
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                try
                {
                    lock (this)
                    {
                        SPListItemCollection records = null;
                        if (this.RecordExists<T>(sKey, sValue, out records))
                        {
                            retObj = this.buildFromItem<T>(records[0]);
                        }
                        else
                        {
                            retObj = Activator.CreateInstance<T>();
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            });
            return (T)retObj;
        }
        #endregion ".readRecord()"

        #region ".SendMail()"

        /// <summary>
        /// Sends an email notification with the sent in values
        /// </summary>
        /// <param name="sTo">The TO: email address</param>
        /// <param name="sSub">The SUBJECT line of the email</param>
        /// <param name="sBody">The email body text</param>
        /// <remarks>
        /// This method differs from the standard email method provided by Microsoft by not requiring the current user have an associated email address assigned to them. This can be a problem for locked down environments.
        /// </remarks>
        public void SendMail(string sTo, string sSub, string sBody)
        {
            #region "SharePoint Method Call"

            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                try
                {
                    using (SPSite spSite = new SPSite(_siteID))
                    {
                        SPUtility.SendEmail(spSite.RootWeb, true, false, sTo, sSub, sBody);
                    }
                }
                catch (Exception)
                {

                    throw;
                }
            });
            #endregion "SharePoint Method Call"
        }
        #endregion ".SendMail()"

        #region ".buildFromItem"

        /// <summary>
        /// Method that takes an SPItem passed in and maps it to the object
        /// </summary>
        /// <typeparam name="T">Provides a Type to the object</typeparam>
        /// <param name="record">SPListItem to take values from and assigned to the corresponding object property</param>
        /// <returns>The object with its properties build (mapped) from the SPListItem passed in</returns>
        public T buildFromItem<T>(SPListItem record)
        {
            object obj = Activator.CreateInstance<T>();
            PropertyInfo[] props = obj.GetType().GetProperties();
            foreach (PropertyInfo p in props)
            {
                if (p.CanWrite)
                {
                    bool bInclude = true;
                    for (int i = 0; i < _skipFields.Length; i++)
                    {
                        if (_skipFields[i] == p.Name.ToLower()) { bInclude = false; break; }
                    }
                    if (bInclude)
                    {
                        p.SetValue(obj, record[p.Name] == null ? null : Convert.ChangeType(record[p.Name], p.PropertyType), null);
                    }
                }
            }
            return (T)obj;
        }

        #endregion ".buildFromItem"

        #region ".readAllRecords()"

        /// <summary>
        /// Returns all records (rows) from the current SPDataList
        /// </summary>
        /// <typeparam name="T">Provides a Type cast to the SPItem Rows</typeparam>
        /// <returns>An Array of type T matching the number of rows in the SPList</returns>
        public T[] readAllRecords<T>()
        {
            Queue<T> ret = new Queue<T>();
            SPDataList list = (SPDataList)(object)Activator.CreateInstance<T>();
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                try
                {
                    lock (this)
                    {
                        if (!this.listExist<T>()) { this.createBaseList<T>(); }
                        using (SPSite spSite = new SPSite(_siteID))
                        {
                            SPList spList = spSite.RootWeb.Lists[list.ListName];
                            SPListItemCollection spItems = spList.Items;
                            if (spItems.Count == 0) { return; }
                            foreach (SPListItem record in spItems)
                            {
                                ret.Enqueue(this.buildFromItem<T>(record));
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            });
            return ret.ToArray();

        }

        #endregion ".readAllRecords()"

        #region ".webExists()"

        /// <summary>
        /// Determines if SPWeb already exists.
        /// </summary>
        /// <param name="sName">The name of the SPWeb to look for. Can either be the SPWeb Title or Name property that can be found in the SPWeb.Properties collection.</param>
        /// <returns>Boolean value representing whether or not the given SPWeb exists. True = exists, False = does not exist.</returns>
        /// <remarks>
        /// </remarks>
        public bool webExists(string sName)
        {
            bool ret = false;
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                lock (this)
                {
                    try
                    {
                        using (SPSite spSite = new SPSite(_siteID))
                        {
                            foreach (string s in spSite.AllWebs.Names)
                            {

                                if (sName.ToLower().Trim() == s.ToLower().Trim())
                                {
                                    ret = true;
                                    break;
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        ret = false;
                    }
                }
            });
            return ret;
        }

        #endregion ".webExists()"

        #region ".createSite"

        /// <summary>
        /// Creates a new SharePoint sub web as the name passed in. 
        /// </summary>
        /// <param name="sSite">Name of the new SPWeb. This value will be used for Title and Name properties</param>
        /// <remarks>
        /// </remarks>
        public void createSite(string sSite, string Theme, string MasterPage, bool AllowAnonymous, string WebTemplate, string sAlterCss)
        {
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                lock (this)
                {
                    // Need to be able to return null for empty string
                    if (WebTemplate == "")
                    {
                        WebTemplate = null;
                    }

                    if (Theme == "")
                    {
                        Theme = null;
                    }

                    if (MasterPage == "")
                    {
                        MasterPage = null;
                    }
                    if (sAlterCss == "")
                    {
                        sAlterCss = null;
                    }

                    WindowsImpersonationContext impChanged = WindowsIdentity.GetCurrent().Impersonate();
                    SPWeb newWeb = null;
                    try
                    {
                        using (SPSite spSite = new SPSite(_siteID))
                        {
                            spSite.RootWeb.AllowUnsafeUpdates = true;
                            // Create the SPWeb
                            if (WebTemplate == null)
                            {
                                newWeb = spSite.RootWeb.Webs.Add(sSite);
                            }
                            else
                            {
                                // Find the required web template
                                SPWebTemplate template = null;

                                // Try the non-custom templates first.
                                try
                                {
                                    template = spSite.RootWeb.GetAvailableWebTemplates(1033)[WebTemplate];
                                }
                                catch
                                {
                                    // if it is not one of those, try the case that it is one of the custom web templates
                                    // these are not included in the collection above.
                                    try
                                    {
                                        template = spSite.GetCustomWebTemplates(1033)[WebTemplate];
                                    }
                                    catch
                                    {
                                        throw;
                                    }
                                }


                                if (template == null)
                                {
                                    throw new Exception("WebTemplate '" + WebTemplate + "' does not exist.");
                                }
                                newWeb = spSite.RootWeb.Webs.Add(sSite, sSite, "", 1033, template, true, false);

                            }
                            newWeb.Title = sSite;

                            if (MasterPage != null)
                            {
                                newWeb.CustomMasterUrl = MasterPage;
                            }

                            if (sAlterCss != null)
                            {
                                newWeb.AlternateCssUrl = sAlterCss;
                            }

                            if (AllowAnonymous)
                            {
                                newWeb.AnonymousState = SPWeb.WebAnonymousState.On;
                            }

                            if (!newWeb.AllowUnsafeUpdates) newWeb.AllowUnsafeUpdates = true;
                            newWeb.Update();

                            if (Theme != null)
                            {
                                // apply the theme
                                newWeb.ApplyTheme(Theme);
                            }
                        }

                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    finally
                    {
                        if (newWeb != null)
                        {
                            newWeb.Close();
                            newWeb.Dispose();
                            newWeb = null;
                        }
                        impChanged.Undo();
                    }
                }
            });
        }

        #endregion ".createSite"

        #region ".assignToWebPropertyBag()"

        /// <summary>
        /// Assigns a value to the Property Bag.
        /// </summary>
        /// <param name="key">The key of the Name Value Collection</param>
        /// <param name="value">The value of the Name Value Collection</param>
        /// <param name="web">Name of the sub web</param>
        public void assignToWebPropertyBag(string key, string value, string web)
        {
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {

                WindowsImpersonationContext impChanged = WindowsIdentity.GetCurrent().Impersonate();
                try
                {
                    lock (this)
                    {
                        using (SPSite spsite = new SPSite(_siteID))
                        {
                            SPWeb spWeb = null;
                            if (web != null && web != "")  // Must be a sub site
                            {
                                using (SPWeb subWeb = spsite.RootWeb.Webs[web])
                                    spWeb = spsite.OpenWeb(subWeb.ID);
                                spWeb.AllowUnsafeUpdates = true;
                                if (!spWeb.Properties.ContainsKey(key))
                                {
                                    spWeb.Properties.Add(key, value);
                                }
                                else
                                    spWeb.Properties[key] = value;
                                spWeb.Properties.Update();
                                spWeb.Dispose();
                            }

                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    impChanged.Undo();
                }

            });
        }

        #endregion ".assignToWebPropertyBag()"

        #region "initialiseWebProperties"

        /// <summary>
        /// Configures the SPWeb to a baseline of pre-configurations 
        /// </summary>
        /// <param name="web">Name of the web to configure</param>
        /// <remarks>
        /// The following initial configurations are currently made: 
        ///     publishingWeb.IncludePagesInNavigation = true;
        ///     publishingWeb.IncludeSubSitesInNavigation = false;
        ///     publishingWeb.InheritGlobalNavigation = true;
        ///     publishingWeb.InheritCurrentNavigation = false;        
        ///     pubWeb.SetAvailablePageLayouts(getAvailablePageLayouts(pubWeb), false); 
        /// </remarks>
        public void initialiseWebProperties(string web)
        {
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {

                WindowsImpersonationContext impChanged = WindowsIdentity.GetCurrent().Impersonate();
                try
                {
                    lock (this)
                    {
                        using (SPSite spsite = new SPSite(_siteID))
                        {
                            SPWeb spWeb = null;
                            if (web != null && web != "")  // Must be a sub site
                            {
                                using (SPWeb subWeb = spsite.RootWeb.Webs[web])
                                    spWeb = spsite.OpenWeb(subWeb.ID);
                                if (!spWeb.AllowUnsafeUpdates) spWeb.AllowUnsafeUpdates = true;
                                PublishingWeb publishingWeb = PublishingWeb.GetPublishingWeb(spWeb);
                                publishingWeb.IncludePagesInNavigation = true;
                                publishingWeb.IncludeSubSitesInNavigation = false;
                                publishingWeb.InheritGlobalNavigation = true;
                                publishingWeb.InheritCurrentNavigation = false;
                                publishingWeb.SetAvailablePageLayouts(getAvailablePageLayouts(publishingWeb), false); // Page Layouts
                                if (!publishingWeb.Web.AllowUnsafeUpdates) publishingWeb.Web.AllowUnsafeUpdates = true;
                                publishingWeb.Update();
                                publishingWeb.Close();
                                publishingWeb = null;
                            }

                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    impChanged.Undo();
                }

            });
        }


        #endregion "initialiseWebProperties"

        #region ".assignUser()"
        /// <summary>
        /// Assigns a user to the sub SPWebs.
        /// </summary>
        /// <param name="userName">The user name to assign.</param>
        /// <remarks>
        /// </remarks>
        public void assignUser(string userName)
        {
            assignUser(userName, null, null);
        }

        /// <summary>
        /// Assigns a user to a specified SPWeb.
        /// </summary>
        /// <param name="userName">The user name to assign.</param>
        /// <param name="sSite">The SPWeb Name or Title to assign the user too.</param>
        /// <param name="sAddRestrictedWeb">For Publishing sites, optionally specifiy another SPWeb name to assign the user too as member of the Restricted Readers group.</param>
        /// <remarks>
        /// </remarks>
        public void assignUser(string userName, string sSite, string sAddRestrictedWeb)
        {
            SPSecurity.RunWithElevatedPrivileges(delegate()
            {
                WindowsImpersonationContext impChanged = WindowsIdentity.GetCurrent().Impersonate();
                try
                {
                    lock (this)
                    {
                        if (sAddRestrictedWeb == "") { sAddRestrictedWeb = null; }
                        using (SPSite spsite = new SPSite(_siteID))
                        {
                            SPWeb spWeb = null;
                            if (sSite != null && sSite != "")  // Must be a sub site
                            {
                                try
                                {
                                    using (SPWeb subWeb = spsite.RootWeb.Webs[sSite])
                                        spWeb = spsite.OpenWeb(subWeb.ID);
                                }
                                catch (Exception ex)
                                {
                                    throw new Exception("Please create site before assigning user. [inner - " + ex.Message + "]");
                                }
                            }
                            else // Root Web
                            {
                                spWeb = spsite.RootWeb;
                            }
                            spsite.RootWeb.AllowUnsafeUpdates = true;
                            spWeb.AllowUnsafeUpdates = true;
                            /// Read More: http://msdn.microsoft.com/en-us/library/aa543680.aspx
                            SPUser user = spsite.RootWeb.EnsureUser(userName);
                            user.IsSiteAdmin = false;
                            spsite.RootWeb.Groups["Restricted Readers"].AddUser(user);

                            if (sAddRestrictedWeb != null)
                            {
                                using (SPSite restrictedSite = new SPSite(sAddRestrictedWeb))
                                {
                                    restrictedSite.AllowUnsafeUpdates = true;
                                    user = restrictedSite.RootWeb.EnsureUser(userName);
                                    restrictedSite.RootWeb.Groups["Restricted Readers"].AddUser(user);
                                    restrictedSite.Close();
                                }
                            }


                            user = spWeb.EnsureUser(userName);
                            user.IsSiteAdmin = false;
                            SPRoleAssignment roleAssignment = new SPRoleAssignment(user.LoginName, user.Email, user.Name, user.Notes);
                            SPRoleDefinition definition = spWeb.RoleDefinitions["Full Control"];
                            roleAssignment.RoleDefinitionBindings.Add(definition);
                            spWeb.RoleAssignments.Add(roleAssignment);
                            user.Update();
                            spWeb.Update();
                            spWeb.Close();
                            spWeb.Dispose();
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
                finally
                {
                    impChanged.Undo();
                }

            });
        }
        #endregion ".assignUser()"

        #region ".updateRecord()"

        /// <summary>
        /// Updates an existing SharePoint list, using the specific key and value to get to the item. This is then used to update the associated properties, as long as they have not been marked as ignored.
        /// </summary>
        /// <typeparam name="T">The hosting SPDataList passed in by the consumer class must be passed in as this type so it can be instantiated on the list</typeparam>
        /// <param name="list">The populated properties of this SPDataList are used for populating the SharePoint list item</param>
        /// <param name="sKey">The key used to find the item in the SharePoint list. Typically this is SPDataList.KeyField of the incomming list object can be passed but must as a string type</param>
        /// <param name="sValue">The value used to identify the list item associated with passed in key. Must be a string. Typically this is SPDataList.KeyField's Value of the incomming list object can be passed but must as a string type</param>
        /// <remarks>
        /// This method makes use of the CodeToRunElevated construct
        /// </remarks>
        private void updateRecord<T>(SPDataList list, string sKey, string sValue)
        {
            SPSecurity.CodeToRunElevated elevatedAction = null;
            {
                SPListItem record = null;
                SPWeb rootWeb = null;
                SPSite site = null;
                try
                {

                    if (elevatedAction == null)
                        elevatedAction = delegate()
                        {
                            /*
                             CodeToRunElevated gets ran as the SharePoint process.
                             
                             Make sure to get the RootWeb through the current SPSite object. Otherwise, and a I have encountered this scenerio through WSS, the SPContent.Current.Site.RootWeb can contain List information that has not been saved yet. Using this architecture fixed this issue.
                            */
                            site = new SPSite(_siteID);
                            rootWeb = site.RootWeb;
                            rootWeb.AllowUnsafeUpdates = true;
                            SPList spList = rootWeb.Lists[list.ListName];
                            string strCaml = string.Format("<Where><Eq><FieldRef Name='{0}'/><Value Type='Text'>{1}</Value></Eq></Where>", System.Security.SecurityElement.Escape(sKey), System.Security.SecurityElement.Escape(sValue));
                            SPQuery spQuery = new SPQuery();
                            spQuery.Query = strCaml;
                            SPListItemCollection records = spList.GetItems(spQuery);
                            record = records[0];
                            this.buildToItem(list, ref record);
                        };

                    SPSecurity.RunWithElevatedPrivileges(elevatedAction);
                    if (record != null)
                    {
                        record.Update();
                    }
                }
                catch (Exception)
                {

                    throw;
                }
                finally
                {
                    if (rootWeb != null) { rootWeb.Close(); rootWeb.Dispose(); rootWeb = null; }
                    if (site != null) { site.Close(); site.Dispose(); site = null; }
                }
            }
        }
        #endregion ".updateRecord()"

        #region ".buildToItem"

        /// <summary>
        /// Maps object property values to a SharePoint list item
        /// </summary>
        /// <param name="list">The object containing the properites to pass.</param>
        /// <param name="record">The SharePoint list item to map too</param>
        /// <remarks>
        /// This method is internally called only.
        /// </remarks>
        private void buildToItem(SPDataList list, ref SPListItem record)
        {
            PropertyInfo[] props = list.GetType().GetProperties();
            foreach (PropertyInfo p in props)
            {
                if (p.CanWrite)
                {
                    string sValue = "";
                    if (p.GetValue(list, null) != null)
                    {
                        sValue = p.GetValue(list, null).ToString();
                        bool bInclude = true;
                        for (int i = 0; i < _skipFields.Length; i++)
                        {
                            if (_skipFields[i] == p.Name.ToLower()) { bInclude = false; break; }
                        }
                        if (bInclude)
                        {
                            record[p.Name] = sValue;
                        }
                    }
                }
            }
        }

        #endregion ".buildToItem"

        #region ".addRecord()"

        /// <summary>
        /// Adds new item to a SharePoint list
        /// </summary>
        /// <typeparam name="T">The hosting SPDataList passed in by the consumer class must be passed in as this type so it can be instantiated on the list</typeparam>
        /// <param name="list">The SPDataList object that will have its properties copied from to the newly created SharePoint list item</param>
        /// <remarks>
        /// This method makes use of the CodeToRunElevated construct
        /// </remarks>
        public void addRecord<T>(SPDataList list)
        {
            SPSecurity.CodeToRunElevated elevatedAction = null;
            {
                SPListItem newRecord = null;
                SPWeb rootWeb = null;
                SPSite site = null;
                try
                {

                    if (elevatedAction == null)
                        elevatedAction = delegate()
                        {
                            /*
                             CodeToRunElevated gets ran as the SharePoint process.
                             
                             Make sure to get the RootWeb through the current SPSite object. Otherwise, and a I have encountered this scenerio through WSS, the SPContent.Current.Site.RootWeb can contain List information that has not been saved yet. Using this architecture fixed this issue.
                            */
                            site = new SPSite(_siteID);
                            rootWeb = site.RootWeb;
                            rootWeb.AllowUnsafeUpdates = true;
                            SPList spList = rootWeb.Lists[list.ListName];

                            newRecord = spList.Items.Add();
                            this.buildToItem(list, ref newRecord);
                        };

                    SPSecurity.RunWithElevatedPrivileges(elevatedAction);
                    if (newRecord != null)
                    {
                        newRecord.Update();
                    }
                }
                catch (Exception)
                {

                    throw;
                }
                finally
                {
                    if (rootWeb != null) { rootWeb.Close(); rootWeb.Dispose(); rootWeb = null; }
                    if (site != null) { site.Close(); site.Dispose(); site = null; }
                }
            }
        }

        #endregion ".addRecord()"

        #region ".CurrentUser"

        /// <summary>
        /// Gets the current logged in user email to assign to updating/saving mechanism of the engine
        /// </summary>
        /// <returns>
        /// Email address of current logged on user.
        /// </returns>
        public string CurrentUser()
        {
            return SPContext.Current.Web.CurrentUser.Email;
        }

        #endregion ".CurrentUser"

        #region ".UpdateCurrentWebTheme()"

        /// <summary>
        /// Updated the Theme of the current SPWeb the class is within
        /// </summary>
        /// <param name="sTheme">The new Them to be applied to the current SPSite</param>
        /// <remarks>
        /// </remarks>
        public void UpdateCurrentWebTheme(string sTheme)
        {
            SPContext.Current.Web.AllowUnsafeUpdates = true;
            SPContext.Current.Web.ApplyTheme(sTheme);
        }
        #endregion ".UpdateCurrentWebTheme()"

        #region ".getCurrentWeb()"

        /// <summary>
        /// Returns a reference to the current SPWeb
        /// </summary>
        /// <returns>A reference to the current SPWeb.
        /// </returns>
        public SPWeb getCurrentWeb()
        {
            return SPContext.Current.Web;
        }

        #endregion ".getCurrentWeb()"

        #region ".getAvailablePageLayouts()"

        /// <summary>
        /// Returns Available Page Layouts for a given web. 
        /// </summary>
        /// <param name="currentWeb">The SPWeb to retrieve and filter Available Page Layouts against.</param>
        /// <returns>An array of PageLayout objects.</returns>
        /// <remarks>
        /// This function is internally called only.
        /// </remarks>
        private PageLayout[] getAvailablePageLayouts(PublishingWeb currentWeb)
        {
            List<PageLayout> ret = new List<PageLayout>();
            using (SPSite psite = new SPSite(currentWeb.Web.Site.ID))
            {
                int idx = 0;
                PublishingSite site = new PublishingSite(psite);
                PageLayout[] pageLayouts = site.GetPageLayouts(true).ToArray();

                // Get the content types
                SPContentType about = site.ContentTypes["SPP About Us Page"];
                SPContentType home = site.ContentTypes["SPP Home Page"];
                SPContentType products = site.ContentTypes["SPP Our Products Page"];

                for (; idx < pageLayouts.Length; idx++)
                {
                    PageLayout pl = pageLayouts[idx];
                    if (pl.AssociatedContentType.Id == about?.Id || pl.AssociatedContentType.Id == home?.Id || pl.AssociatedContentType.Id == products?.Id)
                        ret.Add(pl);
                }
                psite.Close();
            }
            return ret.ToArray();
        }
        #endregion ".getAvailablePageLayouts()"

        #endregion "Public Methods"

        #region "Dispose()"

        /// <summary>
        /// Clears the singleton Engine reference.
        /// </summary>
        public void Dispose()
        {
            // Call Public Reset
            if (_eng != null)
                _eng = null;
        }

        /// <summary>
        /// Finalizer
        /// </summary>
        ~Engine()
        {
            Dispose();
        }

        #endregion "Dispose()"

        #region "EngineStart Class"

        internal class EngineStart : Engine
        {
            public EngineStart() : base() { }
        }

        #endregion "EngineStart Class"

    }
}
