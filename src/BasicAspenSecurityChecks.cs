using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace SLMConfiguration
{
    // A basic software clone of the security checks used by Java clients
    class BasicAspenSecurityChecks
    {
        /// <summary>
        /// Holds the failure text of the last VerifyFileIsAspenSigned call, and stays empty on
        /// success or when the subject, chain or file signature check fails.
        /// </summary>
        public String Err { get; set; }

        /// <summary>
        /// True only when the file exists and has a signing certificate whose subject has C=US and
        /// CN and O equal to the vendor name, whose chain builds, and whose signature over the
        /// file's contents verifies.
        /// </summary>
        public Boolean VerifyFileIsAspenSigned(String filePath)
        {
            // Reset Err for each call of this routine
            Err = string.Empty;

            if (!File.Exists(filePath))
            {
                Err = "File to check digital certificate of is missing";
                return false;
            }

            Boolean valid = false;
            X509Certificate2 x509 = null;

            try
            {
                // Read the certificate from the signed file and wrap it in an X509Certificate2
                x509 = new X509Certificate2(X509Certificate.CreateFromSignedFile(filePath));
            }
            catch (Exception exc)
            {
                // CreateFromSignedFile throws for a file with no signature, so unsigned files also
                // end here.
                Err = "File probably not signed-->" + exc.Message;
                //valid will stay false
            }
            // Call helper method to work with Cert Subject from that certificate
            if (x509 != null)
                if (!String.IsNullOrWhiteSpace(x509.Subject))
                {
                    if (ValidateCertSubjectAsBelneLiaSigned(x509.Subject))
                        valid = ValidateCert509Chain(x509) && VerifyFileSignature(filePath);
                }

            return valid;
        }


        public string EncodeString(string filePath)
        {
            // LocalMachine scope lets any account on this machine decode the result, but not
            // another machine. Any string is taken, as UTF-16 bytes.
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.Unicode.GetBytes(filePath), GetSalt(), DataProtectionScope.LocalMachine));
        }

        public string DecodeString(string encodedString)
        {
            // Throws FormatException when the input is not Base64 and CryptographicException when
            // the data was protected on another machine or with other entropy.
            var encrypted = ProtectedData.Unprotect(Convert.FromBase64String(encodedString), GetSalt(), DataProtectionScope.LocalMachine);
            return Encoding.Unicode.GetString(encrypted);
        }

        // An unmanged native library (.dll .lib) cannot be signed this way since its
        // entry point is an address and not through .Net IL, but on the other hand
        // the calling C# code for a native library is still signed
        // There is no one way to use this mechanism to check the legitimacy of a C# exe/dll
        // since the exe/dll could be calling signed and/or unsigned code
        public Boolean VerifyCallingAssemblyIsAspenSigned()
        {
            Boolean valid = false;
            Assembly callingAssembly = null;

            try
            {
                // This must run directly in this method, since GetCallingAssembly names the
                // assembly that called it, and in a helper it would return this assembly.
                callingAssembly = Assembly.GetCallingAssembly();
            }
            catch
            {
                // Code will run also if not found so nothing in catch
                // This occurs for native libraries for example
            }
            if (callingAssembly != null)
            {
                try
                {
                    // Note that if the calling code was not vendor signed, the check here should fail
                    X509Certificate cert = callingAssembly.GetModules()[0].GetSignerCertificate(); 
                    // An unsigned module gives null here and leaves valid false, and any exception
                    // is swallowed with the same result.
                    if (cert != null)
                    {
                        // Wrap the X509Certificate in an X509Certificate2
                        X509Certificate2 c2 = new X509Certificate2(cert);
                        if (c2 != null)
                        {
                            if (!String.IsNullOrWhiteSpace(c2.Subject))
                            {
                                // Call helper method to work with Cert Subject from that certificate
                                if (ValidateCertSubjectAsBelneLiaSigned(c2.Subject))
                                    valid = ValidateCert509Chain(c2) && VerifyFileSignature(callingAssembly.GetModules()[0].FullyQualifiedName);
                            }
                        }
                    }
                }
                catch
                {
                }
            }

            return valid;
        }

        // Retrieves the salt key for encryption and decryption of user account data.
        private byte[] GetSalt()
        {
            // Built the same way on every call so EncodeString and DecodeString use identical
            // entropy, and changing it leaves every stored string undecodable.
            var saltStringBuilder = new StringBuilder();
            for (var i = 0; i < 10; i++)
            {
                saltStringBuilder.Append((i * 2 + 1).ToString());
            }
            return Encoding.Unicode.GetBytes(saltStringBuilder.ToString());
        }

        // Validates the vendor's Subject and Organization references
        private Boolean ValidateCertSubjectAsBelneLiaSigned(string certSubjectLine)
        {
            // A plain substring test, so "C=US" anywhere in the subject passes this step.
            Boolean valid = (certSubjectLine.IndexOf("C=US") > -1);
            String apenSignedName = "Contoso Systems Ltd.";

            if (valid)
            {
                Boolean match = false;
                // Only a CN value in double quotes is captured and only the first match counts, so
                // an unquoted CN never matches and the compare is case-sensitive.
                String pattern = @"CN=""([^""]+)""";
                try
                {
                    Regex r = new Regex(pattern);
                    MatchCollection m = r.Matches(certSubjectLine);
                    if (m != null && m.Count > 0 && m[0].Groups != null && m[0].Groups.Count >= 2)
                        match = (String.Compare(m[0].Groups[1].Value, apenSignedName) == 0);
                }
                catch { };
                valid = match;
            }
            if (valid)
            {
                Boolean match = false;
                // The O value must equal the same vendor name as the CN value.
                String pattern = @"O=""([^""]+)""";
                try
                {
                    Regex r = new Regex(pattern);
                    MatchCollection m = r.Matches(certSubjectLine);
                    if (m != null && m.Count > 0 && m[0].Groups != null && m[0].Groups.Count >= 2)
                        match = (String.Compare(m[0].Groups[1].Value, apenSignedName) == 0);
                }
                catch { };
                valid = match;
            }
            if (!valid)
            {
                // This failure shows only on the console and leaves Err unset.
                Console.WriteLine("Subject does not match Contoso Systems Ltd.");
                return false;
            }
            return valid;
        }

        private Boolean ValidateCert509Chain(X509Certificate2 c2)
        {
            Boolean valid = false;
            try
            {
                // Skip revocation checks to avoid time-consuming URL calls
                X509Chain chain = new X509Chain();
                chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                // Only the certificate's dates are let pass, since a signature outlives its
                // certificate; an untrusted root or any other chain error fails the build.
                chain.ChainPolicy.VerificationFlags = X509VerificationFlags.IgnoreNotTimeValid;
                // Returns false when Build fails or throws, and the reason goes to the console,
                // not to Err.
                valid = chain.Build(c2);
                if (!valid)
                {
                    Console.WriteLine("Exe is self signed.");
                }
            }
            catch (Exception se)
            {
                Console.WriteLine(se.Message);
            }
            return valid;
        }

        // The certificate read from a file says nothing of its contents: WinVerifyTrust checks the
        // Authenticode signature over them, and the chain as of the signature's timestamp where
        // it has one.
        private Boolean VerifyFileSignature(String filePath)
        {
            Boolean valid = false;
            IntPtr fileInfo = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WinTrustFileInfo)));
            Marshal.StructureToPtr(new WinTrustFileInfo { cbStruct = Marshal.SizeOf(typeof(WinTrustFileInfo)), pcwszFilePath = filePath }, fileInfo, false);
            try
            {
                WinTrustData data = new WinTrustData
                {
                    cbStruct = Marshal.SizeOf(typeof(WinTrustData)),
                    dwUIChoice = WTD_UI_NONE,
                    fdwRevocationChecks = WTD_REVOKE_NONE,
                    dwUnionChoice = WTD_CHOICE_FILE,
                    pFile = fileInfo,
                    // Skip revocation checks to avoid time-consuming URL calls, as for the chain
                    dwProvFlags = WTD_REVOCATION_CHECK_NONE
                };
                valid = (WinVerifyTrust(IntPtr.Zero, WINTRUST_ACTION_GENERIC_VERIFY_V2, ref data) == 0);
                if (!valid)
                {
                    Console.WriteLine("File signature does not verify.");
                }
            }
            catch (Exception se)
            {
                Console.WriteLine(se.Message);
            }
            finally
            {
                Marshal.DestroyStructure(fileInfo, typeof(WinTrustFileInfo));
                Marshal.FreeHGlobal(fileInfo);
            }
            return valid;
        }

        private static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");
        private const int WTD_UI_NONE = 2;
        private const int WTD_REVOKE_NONE = 0;
        private const int WTD_CHOICE_FILE = 1;
        private const int WTD_REVOCATION_CHECK_NONE = 0x10;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WinTrustFileInfo
        {
            public int cbStruct;
            public string pcwszFilePath;
            public IntPtr hFile;
            public IntPtr pgKnownSubject;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct WinTrustData
        {
            public int cbStruct;
            public IntPtr pPolicyCallbackData;
            public IntPtr pSIPClientData;
            public int dwUIChoice;
            public int fdwRevocationChecks;
            public int dwUnionChoice;
            public IntPtr pFile;
            public int dwStateAction;
            public IntPtr hWVTStateData;
            public IntPtr pwszURLReference;
            public int dwProvFlags;
            public int dwUIContext;
        }

        [DllImport("wintrust.dll")]
        private static extern int WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, ref WinTrustData pWVTData);
    }
}
