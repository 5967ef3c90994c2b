/*
 * Named flag values for the Windows MINIDUMP_TYPE, which tells MiniDumpWriteDump what a crash dump
 * contains.
 */
namespace Velrevio.Ribbon.Feedback
{
    public static class MINIDUMP_TYPE
    {
        /// <summary>
        /// Every other value is a separate power of two, so flags can be combined with bitwise OR,
        /// for example 1 | 4 = 5 for data segments plus handle data, while 0 adds nothing.
        /// </summary>
        public const int MiniDumpNormal = 0;
        public const int MiniDumpWithDataSegs = 1;
        public const int MiniDumpWithFullMemory = 2;
        public const int MiniDumpWithHandleData = 4;
        public const int MiniDumpFilterMemory = 8;
        public const int MiniDumpScanMemory = 16;
        public const int MiniDumpWithUnloadedModules = 32;
        public const int MiniDumpWithIndirectlyReferencedMemory = 64;
        public const int MiniDumpFilterModulePaths = 128;
        public const int MiniDumpWithProcessThreadData = 256;
        public const int MiniDumpWithPrivateReadWriteMemory = 512;
        public const int MiniDumpWithoutOptionalData = 1024;
        public const int MiniDumpWithFullMemoryInfo = 2048;
        public const int MiniDumpWithThreadInfo = 4096;
        public const int MiniDumpWithCodeSegs = 8192;
    }
}
