/*
 * Runs Program.Main twice with no arguments and checks that each run returns 0. It then reads the
 * job file that the stub writes for data source localhost. The Single assertions require exactly
 * one job, target-server, step and schedule line each, so the second run must not add to or
 * duplicate the job.
 */
using System.Configuration;
using System.IO;
using Xunit;

namespace AlneDex.POT.DBUpdateJob.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void RunningTwiceLeavesOneJobWithOneStepAndOneDailySchedule()
        {
            Assert.Equal(0, Program.Main(new string[0]));
            Assert.Equal(0, Program.Main(new string[0]));

            var settings = ConfigurationManager.AppSettings;
            // The folder name localhost must match the Data Source of the connection Program
            // opens, or this file is not found.
            var lines = File.ReadAllLines(Path.Combine(Path.GetTempPath(), "sqlagent", "localhost", "UpdatePOTJob.job"));
            Assert.StartsWith("Job=UpdatePOTJob;", Assert.Single(lines, l => l.StartsWith("Job=")));
            Assert.Single(lines, l => l == "TargetServer=" + settings["Server"]);
            Assert.Contains($"; Database={settings["CommonDatabaseName"]}; Command=UpdatePOTIds;", Assert.Single(lines, l => l.StartsWith("Step=")));
            // Time prints as 04:00:00 because the stub writes the TimeSpan with its default
            // format.
            Assert.Contains("; Frequency=Daily; Interval=1; SubDay=Once; Time=04:00:00;", Assert.Single(lines, l => l.StartsWith("Schedule=")));
        }
    }
}
