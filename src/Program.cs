/*
 * Sets up a SQL Server Agent job through SMO that runs the UpdatePOTIds procedure once a day. Main
 * calls the setup once. The setup reads the database, owner and target server from configuration,
 * connects, and drops any job already named UpdatePOTJob. It then creates the job, its single
 * T-SQL step and a daily 04:00 schedule. The job must be created before the step and the schedule
 * are attached.
 */
using System;
using System.Configuration;
using Microsoft.SqlServer.Management.Common;
using Microsoft.SqlServer.Management.Smo;
using Microsoft.SqlServer.Management.Smo.Agent;
using System.Data.SqlClient;

namespace AlneDex.POT.DBUpdateJob
{
    public class Program
    {
        public static int Main(string[] args)
        {
            CreateUpdatePOTIdsJob();            
            // Reached only when setup throws nothing; an exception ends the program before this
            // return.
            return 0;
        }
        
        public static void CreateUpdatePOTIdsJob()
        {
            // settings section
            var databaseName = ConfigurationManager.AppSettings["CommonDatabaseName"];
            // The connection string entry must be named like the database setting; if no entry
            // matches, the lookup yields null and reading ConnectionString throws.
            var connectionString = ConfigurationManager.ConnectionStrings[databaseName].ConnectionString;
            var jobName = "UpdatePOTJob";
            var jobDescription = "Update POT IDs Job";
            var ownerLoginName = ConfigurationManager.AppSettings["JobOwnerLogin"];
            var jobStepName = "Call Update IDs Job Procedure";
            var jobStepCommand = "UpdatePOTIds";
            var scheduleName = "DailyUpdateIDsJobSchedule";            
            var jobServerName = ConfigurationManager.AppSettings["Server"];

            // connect to the SQL Server instance given by the connection string
            Server server = new Server(new ServerConnection(new SqlConnection(connectionString)));
            // drop existing job if already there
            if (server.JobServer != null)
            {
                if (server.JobServer.Jobs != null)
                {
                    var existingJob = server.JobServer.Jobs[jobName];
                    if (existingJob != null)
                    {
                        // Dropping first lets the Create below reuse the fixed job name on each
                        // run.
                        existingJob.Drop();
                    }
                }
            }

            // create the job
            Job job = new Job(server.JobServer, jobName, 0);

            job.Description = jobDescription;
            job.CategoryType = 1;
            job.OwnerLoginName = ownerLoginName;
            // Create must precede targeting, the step and the schedule, since they act on a job
            // that exists on the server.
            job.Create();
            job.ApplyToTargetServer(jobServerName);                                

            // create a new job step
            JobStep step = new JobStep(job, jobStepName);
            step.SubSystem = AgentSubSystem.TransactSql;
            step.DatabaseName = databaseName; // database the stored procedure is running in
            step.Command = jobStepCommand;
            // With these two actions, this single step's outcome is the job's outcome.
            step.OnSuccessAction = StepCompletionAction.QuitWithSuccess;
            step.OnFailAction = StepCompletionAction.QuitWithFailure;
            step.Create();

            // add a schedule for all days
            JobSchedule jobSchedule = new JobSchedule(job, scheduleName);
            jobSchedule.FrequencyTypes = FrequencyTypes.Daily;
            // With a daily frequency, an interval of 1 means every day.
            jobSchedule.FrequencyInterval = 1;
            jobSchedule.FrequencySubDayTypes = FrequencySubDayTypes.Once;
            jobSchedule.ActiveStartTimeOfDay = new TimeSpan(4, 00, 00);
            jobSchedule.ActiveStartDate = DateTime.UtcNow;
            jobSchedule.Create();
        }
    }
}
