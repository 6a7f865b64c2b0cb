/*
 * Runs the Partition_Span program's Main end to end. Run makes a fresh temp folder with
 * Unpack/parameter, sets it as the current directory, invokes the entry point with one mode
 * argument, and reads the file back. Each test compares the rewritten file with an expected
 * string.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace PartitionSpan.Tests
{
    public class ProgramTests
    {
        const string Head = "FIRMWARE_VER:4.0.4\r\n";
        const string Cmdline = "CMDLINE:console=ttyFIQ0 initrd=0x62000000,0x00800000 mtdparts=rk29xxnand:0x00002000@0x00002000(misc),0x00008000@0x00004000(boot),0x00040000@0x0000C000(cache),";

        // 在放有 Unpack/parameter 的資料夾, 以模式 mode 執行程式的 Main, 傳回改寫後的檔案
        static string Run(string mode, string parameter)
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(Path.Combine(dir, "Unpack"));
            File.WriteAllText(Path.Combine(dir, "Unpack", "parameter"), parameter);
            // Main finds Unpack relative to the process-wide current directory.
            Directory.SetCurrentDirectory(dir);
            Assembly.Load("Partition_Span").EntryPoint.Invoke(null, new object[] { new[] { mode } });
            return File.ReadAllText(Path.Combine(dir, "Unpack", "parameter"));
        }

        [Fact]
        public void ModeResizesUserdataAndMovesThePartitionsAfterIt()
        {
            string input = Head + Cmdline + "0x00200000@0x0004C000(userdata),0x00002000@0x0024C000(kpanic),0x00100000@0x0024E000(system),-@0x0034E000(user)\r\n";

            // Userdata grows 0x200000 to 0x482000, and each later partition starts where the
            // previous one ends: kpanic at 0x4C000+0x482000=0x4CE000, system at 0x4D0000, user at
            // 0x5D0000.
            Assert.Equal(Head + Cmdline + "0x00482000@0x0004C000(userdata),0x00002000@0x004CE000(kpanic),0x00100000@0x004D0000(system),-@0x005D0000(user)\r\n", Run("7", input));
        }

        [Fact]
        public void ModeOutsideZeroToSevenLeavesTheFile()
        {
            string input = Head + Cmdline + "0x00200000@0x0004C000(userdata),-@0x0024C000(user)\n";

            // Mode 9 is expected to leave the file byte-identical, including its bare \n ending.
            Assert.Equal(input, Run("9", input));
        }
    }
}
