using System.Runtime.InteropServices;

namespace SLMConfiguration.Model
{
    [StructLayout(LayoutKind.Sequential)]
    public struct VLSservInfo
    {
        public int structSz;
        public int major_no;
        public int minor_no;
    }

    /// <summary>
    /// The licence manager's native client API, 32-bit and 64-bit. Its libraries come with the
    /// licence manager; where they are missing, the calls throw DllNotFoundException.
    /// </summary>
    public static class SLM
    {
        private const string ClientLibrary = "SLMClient.dll";
        private const string ClientLibrary64 = "SLMClient64.dll";

        [DllImport(ClientLibrary)]
        public static extern int VLSerrorHandle(int flag);

        [DllImport(ClientLibrary64, EntryPoint = "VLSerrorHandle")]
        public static extern int VLSerrorHandle64(int flag);

        [DllImport(ClientLibrary, CharSet = CharSet.Ansi)]
        public static extern int VLSgetServInfo(string serverName, ref VLSservInfo servInfo, string unused, ulong flags);

        [DllImport(ClientLibrary64, EntryPoint = "VLSgetServInfo", CharSet = CharSet.Ansi)]
        public static extern int VLSgetServInfo64(string serverName, ref VLSservInfo servInfo, string unused, ulong flags);
    }
}
