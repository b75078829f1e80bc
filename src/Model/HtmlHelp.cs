using System;
using System.Reflection;
using Microsoft.Win32;
using System.IO;

namespace SLMConfiguration.Model
{
    /// <summary>
    /// Finds the installed help through HKLM registry values, loads the help library only if its
    /// signature passes verification, and drives it through reflection. GetHelpError returns the
    /// reason for the last false result.
    /// </summary>
    public class HtmlHelp
    {
        // Include License Manager Help Message

        private string strLandingPagePath = "";
        private string strHelpExtractExePath = "";
        private string strAspenCommonDir = "";
        private string strHtmlDir = "";

        // Include Error Message(s)
        private const string HTMLHELP_DLL_NOT_FOUND = "BelneLia Help libraries not found on this system.";
        private const string SLM_Configuration_Wizard_HELP_FILES = "SLM Configuration Help files not found on this system.";

        // Include Help Paths
        private const string strBelneLiaSetUp_RegKey = @"SOFTWARE\BelneLia\Setup\";
        private const string strProduct_RegKey = @"SOFTWARE\BelneLia\SLM Configuration Wizard\";

        // Product Title
        private const string strProductTitle = "SLM Configuration Wizard";
        private const string strLandingPagePath_Key = "HtmlHelpRoot";
        private const string strHelpExtractExePath_Key = "HtmlHelpExtractor";

        // HtmlHelp FolderLocation Key
        private const string strHtmlHelpFolderLocationPrefix = "HtmlHelp";
        private const string strHtmlHelpFolderLocationSuffix = "FolderLocation";

        // Reg Key Path
        private const string strRegDllPath_key = "";
        private const string strHtmlHelp_Dll = "BelneLia.HtmlHelp.StrongNameInvoke.dll";

        private Assembly _helpDllVar;
        // Variable which signifies user has clicked on the link as part of application windows.
        private bool _isHelpAccessed;
        // string used to check for any errors to prevent NullPointer references in GetHelpError() call.
        private String strError = "";

        // Registry Key Names
        //Version of Product
        private const string strProductTitle_RegKey = "ATProductTitle";
        private const string strATVersion_RegKey = "ATProductVersion";
        // ASPEN REG ENTIRES
        private const string strAspenCommon_RegKey = "ASPENCOMMON";


        public HtmlHelp()
        {
            strError = "";
            _isHelpAccessed = false;
        }

        public bool OpenHelpTopic()
        {
            strError = "";

            RegistryKey regKeyBelneLiaRootLocation = Registry.LocalMachine.OpenSubKey(strBelneLiaSetUp_RegKey);
            if (regKeyBelneLiaRootLocation == null)
            {
                strError = SLM_Configuration_Wizard_HELP_FILES;
                return false;
            }
            // GetValue returns null for a missing value, which Convert.ToString turns into an
            // empty string for the blank checks below. The same applies to the later GetValue calls.
            strAspenCommonDir = Convert.ToString(regKeyBelneLiaRootLocation.GetValue(strAspenCommon_RegKey));
            regKeyBelneLiaRootLocation.Close();


            if (string.IsNullOrWhiteSpace(strAspenCommonDir))
            {
                strError = SLM_Configuration_Wizard_HELP_FILES;
                return false;
            }

            RegistryKey productSetupRegKey = Registry.LocalMachine.OpenSubKey(strProduct_RegKey);
            if (productSetupRegKey == null)
            {
                strError = SLM_Configuration_Wizard_HELP_FILES;
                return false;
            }

            string strVersion = null;
            string strProdVerMajor = null;
            strVersion = Convert.ToString(productSetupRegKey.GetValue(strATVersion_RegKey));
            // Only the part before the first dot is used in the folder key. For example, "12.1.0"
            // gives "12".
            if (strVersion.IndexOf('.') != -1)
            {
                strProdVerMajor = strVersion.Substring(0, strVersion.IndexOf('.'));
            }
            else
            {
                strProdVerMajor = strVersion;
            }

            string strHtmlHelpFolderLocationKeyName;
            // A 64-bit process reads a separate folder value whose name ends in "64". For example,
            // with major version 12 it reads "HtmlHelp12FolderLocation64" instead of
            // "HtmlHelp12FolderLocation".
            if (Environment.Is64BitProcess)
            {
                strHtmlHelpFolderLocationKeyName = strHtmlHelpFolderLocationPrefix + strProdVerMajor + strHtmlHelpFolderLocationSuffix + "64";
            }
            else
            {
                strHtmlHelpFolderLocationKeyName = strHtmlHelpFolderLocationPrefix + strProdVerMajor + strHtmlHelpFolderLocationSuffix;
            }


            //get landing page setting from Registry
            strLandingPagePath = Convert.ToString(productSetupRegKey.GetValue(strLandingPagePath_Key));
            //get Help Extractor path setting from Registry
            strHelpExtractExePath = Convert.ToString(productSetupRegKey.GetValue(strHelpExtractExePath_Key));
            //get Html Folder path setting from Registry
            strHtmlDir = Convert.ToString(productSetupRegKey.GetValue(strHtmlHelpFolderLocationKeyName));
            productSetupRegKey.Close();


            string strHtmlHelpDllPath = Path.Combine(strHtmlDir, strHtmlHelp_Dll);
            if (!File.Exists(strHtmlHelpDllPath))
            {
                strError = HTMLHELP_DLL_NOT_FOUND;
                return false;
            }

            //Before loading the HTML Help library explicitly, check if it is signed and verified.

            BasicAspenSecurityChecks verifyTheLibrary = new BasicAspenSecurityChecks();
            bool loadTheLibrary=false;
            // The library is loaded only after this check passes; a false result leaves
            // _helpDllVar null and no code from the file runs.
            loadTheLibrary=verifyTheLibrary.VerifyFileIsAspenSigned(strHtmlHelpDllPath);

            _helpDllVar = loadTheLibrary ? Assembly.LoadFile(strHtmlHelpDllPath) : null;

            // dll could not be loaded so Html Help is not available
            if (_helpDllVar == null)
            {
                strError = "The HTML Help dll is not signed. Cannot load it.";
                return (false);
            }

            // Get the product Version to display on the help topic
            string strProdVer = Assembly.GetEntryAssembly()?.GetName().Version.ToString();

            // Check if dependency registry key vallues are available
            if (string.IsNullOrEmpty(strLandingPagePath) || string.IsNullOrEmpty(strHelpExtractExePath) ||
                string.IsNullOrEmpty(strProductTitle) || string.IsNullOrEmpty(strProdVerMajor) || string.IsNullOrEmpty(strProdVer))
            {
                strError = (SLM_Configuration_Wizard_HELP_FILES);
                return (false);
            }

            // Every exported type is created and called by method name, so each one must have a
            // public parameterless constructor and both members, or InvokeMember throws.
            foreach (Type objType in _helpDllVar.GetExportedTypes())
            {
                // Initialize Help Dll
                var helpObj = Activator.CreateInstance(objType);
                objType.InvokeMember("HtmlHelpInitWrap", BindingFlags.InvokeMethod, null, helpObj, new object[]
                { strProductTitle, strVersion, strProdVer, strLandingPagePath,strProductTitle, strHelpExtractExePath, false });

                // Open Landing Page Help Topic
                objType.InvokeMember("HtmlHelpDisplayTopicWrap", BindingFlags.InvokeMethod, null, helpObj, new object[]
                { strLandingPagePath });
            }

            // Set only after every initialization and display call has completed without throwing.
            _isHelpAccessed = true;

            return (true);
        }

        public string GetHelpError()
        {
            return strError;
        }

        public bool IsHelpAccessed()
        {
            return (_helpDllVar != null) && _isHelpAccessed;
        }

        public void CloseHelpWindow()
        {
            if (_helpDllVar != null)
            {
                foreach (Type objType in _helpDllVar.GetExportedTypes())
                {
                    // A new instance is made for each close call rather than reusing the one that
                    // opened the topic.
                    var helpObj = Activator.CreateInstance(objType);
                    objType.InvokeMember("HtmlHelpCloseWrap", BindingFlags.InvokeMethod, null, helpObj, new object[] { });
                }
            }
        }
    }
}
