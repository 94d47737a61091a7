// Stand-in for SQL Server Management Objects (SMO) and SQL Server Agent, which cannot run here:
// only the members Program.cs calls. The job server is the folder <temp>/sqlagent/<Data Source>
// and each job is one text file <job name>.job in it, one line per created part.
using System;
using System.Data.SqlClient;
using System.IO;

namespace Microsoft.SqlServer.Management.Common
{
    public class ServerConnection(SqlConnection connection)
    {
        internal readonly string DataSource = connection.DataSource;
    }
}

namespace Microsoft.SqlServer.Management.Smo
{
    public class Server(Common.ServerConnection connection)
    {
        public Agent.JobServer JobServer { get; } = new(Path.Combine(Path.GetTempPath(), "sqlagent", connection.DataSource));
    }
}

namespace Microsoft.SqlServer.Management.Smo.Agent
{
    public enum AgentSubSystem { TransactSql }
    public enum StepCompletionAction { QuitWithSuccess, QuitWithFailure }
    public enum FrequencyTypes { Daily }
    public enum FrequencySubDayTypes { Once }

    public class JobServer(string folder)
    {
        internal readonly string Folder = folder;

        public JobServer Jobs => this;

        public Job this[string name] => File.Exists(PathOf(name)) ? new Job(this, name, 0) : null;

        internal string PathOf(string jobName) => Path.Combine(Folder, jobName + ".job");
    }

    /// <summary>
    /// The categoryId argument is ignored in this stub, while the SMO Job constructor uses it to
    /// set the job's category.
    /// </summary>
    public class Job(JobServer server, string name, int categoryId)
    {
        private readonly string path = server.PathOf(name);

        public string Description { get; set; }
        public int CategoryType { get; set; }
        public string OwnerLoginName { get; set; }

        public void Create()
        {
            if (File.Exists(path))
                throw new InvalidOperationException($"Job '{name}' already exists.");
            Directory.CreateDirectory(server.Folder);
            Add($"Job={name}; Description={Description}; CategoryType={CategoryType}; Owner={OwnerLoginName}");
        }

        public void Drop() => File.Delete(path);

        public void ApplyToTargetServer(string serverName) => Add($"TargetServer={serverName}");

        internal void Add(string line) => File.AppendAllText(path, line + "\n");
    }

    public class JobStep(Job job, string name)
    {
        public AgentSubSystem SubSystem { get; set; }
        public string DatabaseName { get; set; }
        public string Command { get; set; }
        public StepCompletionAction OnSuccessAction { get; set; }
        public StepCompletionAction OnFailAction { get; set; }

        public void Create() => job.Add($"Step={name}; SubSystem={SubSystem}; Database={DatabaseName}; Command={Command}; OnSuccess={OnSuccessAction}; OnFail={OnFailAction}");
    }

    public class JobSchedule(Job job, string name)
    {
        public FrequencyTypes FrequencyTypes { get; set; }
        public int FrequencyInterval { get; set; }
        public FrequencySubDayTypes FrequencySubDayTypes { get; set; }
        public TimeSpan ActiveStartTimeOfDay { get; set; }
        public DateTime ActiveStartDate { get; set; }

        public void Create() => job.Add($"Schedule={name}; Frequency={FrequencyTypes}; Interval={FrequencyInterval}; SubDay={FrequencySubDayTypes}; Time={ActiveStartTimeOfDay}; StartDate={ActiveStartDate:yyyy-MM-dd}");
    }
}
