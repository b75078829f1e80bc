/*
 * Finds the application's XML files under the machine-wide and per-user application data folders,
 * and reads and writes them. The product catalogue in config.xml is read with LINQ to XML: each
 * visible product becomes a Product whose License names get an "SLM_" prefix. The server list in
 * SLMCommuteSetting.xml is rewritten in place. License lists in licenses.xml and licenseInit.xml
 * go through XmlSerializer. AddProductToBucket reads the catalogue again and groups a bucket's
 * licenses under the products that list them.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Xml.Serialization;
using System.IO;
using System.Security.Principal;
using BelneLia.SLM.SLMCommute.Log;
namespace SLMConfiguration.Model
{
    public static class XmlHelper
    {
        /// <summary>
        /// Adds a fixed two-level subfolder to the machine-wide application data path and creates
        /// it if needed. If creation fails, it traces the error and returns an empty string.
        /// Callers that append a file name then get a path such as "\licenses.xml", which is rooted
        /// on the current drive.
        /// </summary>
        public static string GetSLMCommonAppDataFolder()
        {
            string sDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            sDataFolder += @"\BelneLia\SLM";
            if (!Directory.Exists(sDataFolder))
            {
                try
                {
                    Directory.CreateDirectory(sDataFolder);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceError, "ERROR" + ex.Message, "ERROR");
                    return string.Empty;
                }
            }
            return sDataFolder;
        }
        public static string GetSLMDataFile()
        {
            string dataFile = GetSLMCommonAppDataFolder() + @"\" + "licenses.xml";
            return dataFile;

        }

        public static string GetLicenseInitFile()
        {
            string dataFile = GetSLMCommonAppDataFolder() + @"\" + "licenseInit.xml";
            return dataFile;

        }

        /// <summary>
        /// Works like GetSLMCommonAppDataFolder, but uses the per-user local application data
        /// folder. On failure it also returns an empty string.
        /// </summary>
        public static string GetSLMLocalSettingFolder()
        {
            string sDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            sDataFolder += @"\BelneLia\SLM";
            if (!Directory.Exists(sDataFolder))
            {
                try
                {
                    Directory.CreateDirectory(sDataFolder);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceError, "ERROR" + ex.Message, "ERROR");
                    return string.Empty;
                }
            }
            return sDataFolder;
        }

        public static string GetSLMConfigFile()
        {
            string dataFile = GetSLMCommonAppDataFolder() + @"\" + "config.xml";
            return dataFile;
        }

        /// <summary>
        /// This is the only file kept in the per-user folder, so each Windows user has their own
        /// server list.
        /// </summary>
        public static string GetSLMCommuteSetting()
        {
            string dataFile = GetSLMLocalSettingFolder() + @"\" + "SLMCommuteSetting.xml";
            return dataFile;
        }

        /// <summary>
        /// Returns one flat list of the licenses of every visible product, in document order. Each
        /// Product built here gets that same shared list as its Licenses. On any error, for example
        /// no Products element or a Product or License without its name attribute, it shows a
        /// message box and returns null.
        /// </summary>
        public static List<License> LoadLicenseXML()
        {
            try
            {
                List<License> liclist = new List<License>();

                // A product is left out only when its Visibility attribute is exactly "Hide"; the
                // comparison is case-sensitive. The query is deferred, so it actually runs inside
                // the foreach below, within the try block.
                var licensexml = from lv1 in XDocument.Load(GetSLMConfigFile()).Descendants("Products").FirstOrDefault().Descendants("Product")
                                 where lv1.Attribute("Visibility") == null || (lv1.Attribute("Visibility") != null && lv1.Attribute("Visibility").Value != "Hide")
                                 select new
                                 {
                                     Header = lv1.Attribute("ProductName").Value,
                                     Children = lv1.Descendants("License")
                                 };

                List<Product> productlist = new List<Product>();
                foreach (var lvl1 in licensexml)
                {
                    Product product = new Product(lvl1.Header.Trim());
                    foreach (var lvl2 in lvl1.Children)
                    {
                        // The prefix is added before trimming, so a LicenseName of " Alpha "
                        // becomes "SLM_ Alpha". Only the trailing space is removed.
                        License lic = new License(("SLM_" + lvl2.Attribute("LicenseName").Value).Trim());
                        liclist.Add(lic);
                    }
                    product.Licenses = liclist;
                    productlist.Add(product);
                }
                return liclist;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Loading config.xml failed:" + ex.Message, "SLM Commute", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return null;
            }
        }

        /// <summary>
        /// Replaces the Server entries in SLMCommuteSetting.xml with the given servers and leaves
        /// the rest of the document as it was. Servers whose name is null or empty are skipped.
        /// Errors reach the caller.
        /// </summary>
        public static void SaveServerXML(List<Server> servers)
        {
            try
            {
                string filename = GetSLMCommuteSetting();
                // For a missing file, it first writes a document that holds only an XML
                // declaration and an empty Configuration root. This gives the else branch below an
                // element to attach Servers to.
                if (!File.Exists(filename))
                {
                    XmlDocument parentdoc = new XmlDocument();
                    XmlDeclaration docNode = parentdoc.CreateXmlDeclaration("1.0", null, null);
                    parentdoc.AppendChild(docNode);
                    XmlElement parentNode = parentdoc.CreateElement("Configuration");
                    parentdoc.AppendChild(parentNode);
                    parentdoc.Save(GetSLMCommuteSetting());
                }
                XDocument doc = XDocument.Load(GetSLMCommuteSetting());
                XElement parent = doc.Descendants("Servers").FirstOrDefault();
                if (parent != null)
                {
                    // RemoveAll drops the old Server children and also any attributes on Servers.
                    // The element is then filled from scratch.
                    parent.RemoveAll();
                    foreach (var server in servers)
                    {
                        if (!string.IsNullOrEmpty(server.ServerName))
                        {
                            XElement serverElement = new XElement("Server", new XAttribute("ServerName", server.ServerName));
                            parent.Add(serverElement);
                        }
                    }
                }
                else
                {
                    parent = new XElement("Servers");
                    foreach (var server in servers)
                    {
                        if (!string.IsNullOrEmpty(server.ServerName))
                        {
                            XElement serverElement = new XElement("Server", new XAttribute("ServerName", server.ServerName));
                            parent.Add(serverElement);
                        }
                    }

                    // The new Servers element goes under the first Configuration element. If there
                    // is none, First throws and the error reaches the caller.
                    doc.Descendants("Configuration").First().Add(parent);
                }
                // Any exception during the save reaches the caller, which can tell that the file
                // was not written.
                doc.Save(filename);
            }
            catch (Exception)
            {
                // The bare throw rethrows the same exception and keeps its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Returns the trimmed ServerName values of every Server under the first Servers element.
        /// If the file does not exist, or has no Servers element, it returns an empty list.
        /// </summary>
        public static List<string> LoadServerXML()
        {
            List<string> serversList = new List<string>();
            try
            {
                if (File.Exists(GetSLMCommuteSetting()))
                {
                    XElement serversElement = XDocument.Load(GetSLMCommuteSetting()).Descendants("Servers").FirstOrDefault();
                    if (serversElement != null)
                    {
                        var xml = from lv1 in serversElement.Descendants("Server")
                                  select new
                                  {
                                      Header = lv1.Attribute("ServerName").Value,
                                  };
                        foreach (var item in xml)
                        {
                            serversList.Add(item.Header.Trim());
                        }
                    }

                }
                return serversList;
            }
            catch (Exception ex)
            {
                // The list is filled in place, so after an error part-way through, the caller
                // still gets the names read so far. For example, if the third Server has no
                // ServerName, it gets the first two.
                MessageBox.Show("Loading config.xml failed:" + ex.Message, "SLM Commute", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return serversList;
            }
        }

        /// <summary>
        /// Works like LoadLicenseXML, but each product gets its own new License list, and the
        /// method returns the products. AddProductToBucket depends on this. On error it shows a
        /// message box and returns null.
        /// </summary>
        public static List<Product> LoadProductXML()
        {
            try
            {

                var productxml = from lv1 in XDocument.Load(GetSLMConfigFile()).Descendants("Products").FirstOrDefault().Descendants("Product")
                                 where lv1.Attribute("Visibility") == null || (lv1.Attribute("Visibility") != null && lv1.Attribute("Visibility").Value != "Hide")
                                 select new
                                 {
                                     Header = lv1.Attribute("ProductName").Value,
                                     Children = lv1.Descendants("License")
                                 };

                List<Product> productlist = new List<Product>();
                foreach (var lvl1 in productxml)
                {
                    Product product = new Product(lvl1.Header.Trim());
                    List<License> licenses = new List<License>();
                    foreach (var lvl2 in lvl1.Children)
                    {

                        License lic = new License(("SLM_" + lvl2.Attribute("LicenseName").Value).Trim());
                        licenses.Add(lic);
                    }
                    product.Licenses = licenses;
                    productlist.Add(product);
                }
                return productlist;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Loading config.xml failed:" + ex.Message, "SLM Commute", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return null;
            }
        }

        /// <summary>
        /// Reads licenses.xml with XmlSerializer. A missing file gives an empty list. Read or
        /// format errors are not caught here and reach the caller.
        /// </summary>
        public static List<License> DeserializeFromXML()
        {
            List<License> lics = new List<License>();
            string fileName = GetSLMDataFile();
            if (File.Exists(fileName))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(List<License>));
                TextReader txtreader = new StreamReader(fileName);
                // The reader is closed even when Deserialize throws.
                try
                {
                    lics = (List<License>)serializer.Deserialize(txtreader);
                }
                finally
                {
                    txtreader.Close();
                }

            }
            return lics;
        }
        /// <summary>
        /// Creates licenses.xml, or overwrites it, with the serialized list. XmlSerializer must be
        /// able to handle License, so it needs a public parameterless constructor.
        /// </summary>
        public static void SerializeToXML(List<License> lics)
        {
            string fileName = GetSLMDataFile();
            XmlSerializer serializer = new XmlSerializer(typeof(List<License>));
            TextWriter txtwriter = new StreamWriter(fileName);
            serializer.Serialize(txtwriter, lics);
            txtwriter.Close();
        }

        /// <summary>
        /// Unlike DeserializeFromXML, any error here, including a malformed file, is swallowed and
        /// gives an empty list. Callers therefore cannot tell a bad file from a missing one.
        /// </summary>
        public static List<InitLicenseInfo> DeserializeInitLicFromXML()
        {
            List<InitLicenseInfo> licList = new List<InitLicenseInfo>();
            try
            {
                string fileName = GetLicenseInitFile();
                if (File.Exists(fileName))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(List<InitLicenseInfo>));
                    TextReader txtreader = new StreamReader(fileName);
                    // The reader is closed even when Deserialize throws.
                    try
                    {
                        licList = (List<InitLicenseInfo>)serializer.Deserialize(txtreader);
                    }
                    finally
                    {
                        txtreader.Close();
                    }

                }
            }
            catch (Exception)
            {
                return new List<InitLicenseInfo>();
            }
            return licList;
        }
        public static void SerializeInitLicsToXML(List<InitLicenseInfo> lics)
        {
            string fileName = GetLicenseInitFile();
            XmlSerializer serializer = new XmlSerializer(typeof(List<InitLicenseInfo>));
            TextWriter txtwriter = new StreamWriter(fileName);
            serializer.Serialize(txtwriter, lics);
            txtwriter.Close();
        }

        /// <summary>
        /// Deletes only licenses.xml. licenseInit.xml and the settings files stay in place.
        /// </summary>
        public static void DeleteXMLFile()
        {
            string fileName = GetSLMDataFile();
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }

        /// <summary>
        /// Checks whether the current Windows identity's token is in the built-in Administrators
        /// role. Any exception is traced and gives false, so a failed check counts as not an
        /// administrator.
        /// </summary>
        public static bool IsUserAdministrator()
        {
            try
            {
                WindowsIdentity identity = WindowsIdentity.GetCurrent();
                WindowsPrincipal principal = new WindowsPrincipal(identity);
                return principal.IsInRole(WindowsBuiltInRole.Administrator);
            }
            catch (UnauthorizedAccessException ex)
            {
                System.Diagnostics.Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceError, "ERROR" + ex.Message, "ERROR");
                return false;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceError, "ERROR" + ex.Message, "ERROR");
                return false;
            }
        }

        /// <summary>
        /// Sets bucket.Products to the catalogue products that share at least one license with the
        /// bucket. Each product's Licenses is replaced by the matching bucket License objects,
        /// sorted by name. The servername parameter is not read. On any error, for example
        /// LoadProductXML returning null, the error is only traced, and bucket.Products keeps its
        /// earlier value.
        /// </summary>
        public static void AddProductToBucket(string servername,Bucket bucket)
        {
            System.Diagnostics.Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceVerbose, "ENTER", "VERBOSE");
            try
            {
                List<Product> ps = LoadProductXML();
                List<Product> plist = new List<Product>();
                foreach (Product p in ps)
                {
                    List<License> lic = new List<License>();
                    // If a product name appears twice in the catalogue, only the first product
                    // with matches is kept. A later duplicate is skipped, even if it would match
                    // other licenses.
                    if (!plist.Select(data => data.ProductName).Contains(p.ProductName))
                    {
                        // Names are compared after dropping their first three characters. So
                        // catalogue "SLM_Alpha" matches a bucket license named "SLM_Alpha", and
                        // also one named "XYZ_Alpha". A name shorter than three characters makes
                        // Substring throw, which ends the whole method in the catch. The join
                        // yields the bucket's own License objects, so the loop below changes them
                        // in place.
                        foreach(License l in p.Licenses.Join(bucket.Licenses, l=>l.LicenseName.Substring(3), l2 => l2.LicenseName.Substring(3) , (l, l2) => l2))
                        {
                            // If two catalogue entries match the same bucket license name, the
                            // license is added only once per product.
                            if (!lic.Select(data => data.LicenseName).Contains(l.LicenseName))
                            {
                                // When several products list the same license, the shared bucket
                                // object is updated again each time. It ends up holding the last
                                // matching product's name, even though each of those products has
                                // it in its list.
                                l.IssuingProduct = p.ProductName;
                                lic.Add(l);
                            }
                        }

                        // Products with no matching license are left out of the result.
                        if (lic.Count() > 0)
                        {
                            p.Licenses = lic.OrderBy(l=>l.LicenseName).ToList();
                            plist.Add(p);
                        }
                    }
                }

                bucket.Products= plist;
            }

            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceError, "Exception:"+ex.Message, "ERROR");
            }
            System.Diagnostics.Trace.WriteLineIf(SLMTraceListener.TraceSwitch.TraceVerbose, "EXIT", "VERBOSE");
        }

    }
}
