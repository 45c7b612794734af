/*
 * Holds the T-SQL and XMLA texts that set up and maintain SQL Server databases, SQL Server Agent
 * jobs, transactional replication and Analysis Services, together with the form's constructor and
 * the fields the rest of this partial class shares. Most texts are templates whose {0}, {1} and
 * higher slots are filled in before execution. A value holding a single quote or a closing bracket
 * therefore changes the statement it lands in. Texts with GO lines have to be split into batches
 * before they are sent, while texts without GO run as one batch. The replication texts come in
 * matched sets: distributor and publisher setup, publication and article changes, subscription and
 * agent control, and status queries, each keyed by the same publisher, database, publication and
 * subscriber values. The constructor first builds the controls, then binds every handler delegate,
 * and last creates the replication setup form with a reference back to this form.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Data.SqlClient;
using Microsoft.Win32;
using Microsoft.AnalysisServices;
using Microsoft.Web.Administration;
using System.Collections.ObjectModel;
using System.Net.Sockets;
using System.Collections.Specialized;
using MRG.Controls.UI;
using System.Security.Principal;
using System.Security.AccessControl;
using System.IO;


namespace risetup
{
    public partial class FormSetup : Form
    {

        /// <summary>
        /// Starts as an empty string rather than null, so reading or concatenating it before it is
        /// assigned gives "" and not a NullReferenceException.
        /// </summary>
        private string SqlPathVersion = "";
        /// <summary>
        /// This is a mutable instance field rather than a const, so code in other parts of this
        /// partial class can change the value for this form at run time.
        /// </summary>
        private int MAX_INDEX_THREADS = 30;
        
        private string SQLPassword = "<SQL_PASSWORD>";
        /// <summary>
        /// The value is in seconds: 7200 is 2 hours. It is the same as the agent and Analysis
        /// Services command timeouts.
        /// </summary>
        private int SQLCommandTimeout = 7200;
        /// <summary>
        /// The value is in seconds and fits the Connection Timeout={2} slot of SQLConnectionString.
        /// That slot bounds only how long opening a connection may take, which is separate from the
        /// 7200-second limit on each command. It is internal, so FormReplicationSetup, which is
        /// handed this form in the constructor, can read it too.
        /// </summary>
        internal int SQLConnectionTimeout = 60;
        /// <summary>
        /// Runs only when the distribution database holds a publication whose name starts with
        /// RERI. It then parses the text from dbo.FmtSetup(null). The part after the first ", '" up
        /// to the next quote is taken as the subscriber database. The publisher and publisher
        /// database of the RERI subscription to that database are then looked up. For the text
        /// f('SRV', 'DB') this yields subscriber database DB.
        /// </summary>
        private string SQLGetRealRE = @"declare @fmt varchar(max), @idx int, @subscr_db varchar(max), @re_server varchar(max), @re_db varchar(max)

select @re_server = null, @re_db = null

if exists (select * from [distribution].[dbo].[MSPublications] p where left(p.[publication], 4) = 'RERI')
begin
	select @fmt = dbo.FmtSetup(null)
	select @idx = charindex(', ''', @fmt) + 3
	select @fmt = substring(@fmt, @idx, 500)
	select @idx = charindex('''', @fmt)
	select @subscr_db = substring(@fmt, 0, @idx)
	
	select @re_server = t1.RE_Server, @re_db = t2.[RE_Db]
	from
	(
		select top 1 [publisher] as [RE_Server] from [distribution].[dbo].[MSsubscriber_info]
	) t1
	cross join 
	(
		select top 1 p.[publisher_db] as [RE_Db], s.[subscriber_db]  from [distribution].[dbo].[MSPublications] p left join [distribution].[dbo].[MSsubscriptions] s on p.[publication_id] = s.[publication_id] where left(p.[publication], 4) = 'RERI' and s.[subscriber_db] = @subscr_db
	) t2
	where
		t2.[subscriber_db] = @subscr_db
end

if @re_server is null
begin
	select @fmt = dbo.FmtSetup(null)
	select @idx = charindex('''', @fmt) + 1
	select @fmt = substring(@fmt, @idx, 500)
	select @idx = charindex('''', @fmt)
	select @re_server = substring(@fmt, 0, @idx)

	select @fmt = substring(@fmt, @idx+4, 500)
	select @idx = charindex('''', @fmt)
	select @re_db = substring(@fmt, 0, @idx)
end

select @re_server as [RE_Server], @re_db as [RE_Db]" ;

        /// <summary>
        /// Reads every row of anaSystem. If the table holds more than one row, the caller gets
        /// several versions and must pick one. If it holds none, the result is empty rather than an
        /// error.
        /// </summary>
        private string SQLGetVersion = "select [Version] from [anaSystem]";
        /// <summary>
        /// syspublications belongs to each database, so this lists only the publications of the
        /// database the connection is currently using. The same table supplies the pubid filters in
        /// the article texts above.
        /// </summary>
        private string SQLGetPublications = "select [name] from syspublications";
        /// <summary>
        /// Each article is listed both by its own name and once per company as company name + '$' +
        /// article. The join to sysobjects keeps only names that exist as tables. {0} is appended
        /// after the joins.
        /// </summary>
        private string SQLGetArticleColumns = @"select
	a.[article]
    , typ.[name] as [coltype]
	, col.*
	
from
(
select a.[article] from [anaArticles] a
UNION ALL
select 
	c.[Name] + '$' + a.[article] as [article table] 
from 
	[anaArticles] a
cross join
	[anaCompany] c
) a
join
	sysobjects obj on
		obj.id = object_id(a.[article])
join
	syscolumns col on
		obj.id = col.id
join
	systypes typ on
		--typ.[xtype] = col.[xtype]
        typ.[xusertype] = col.[xtype]
{0}
";

        /// <summary>
        /// Returns existing candidate tables that are not yet articles of publication {0}. {0}
        /// lands inside a quoted literal, so it must not contain a single quote.
        /// </summary>
        private string SQLGetArticlesReset = @"declare @my_article varchar(max), @my_publication varchar(max)

/*PARAMETERS*/
set @my_publication = '{0}'


select
	a.[article]
from
(
select a.[article] from [anaArticles] a
UNION ALL
select 
	c.[Name] + '$' + a.[article] as [article table] 
from 
	[anaArticles] a
cross join
	[anaCompany] c
) a
join
	sysobjects obj on
		obj.id = object_id(a.[article])
left join
	sysarticles art on
		art.[name] = a.[article]
		and art.[pubid] in (select [pubid] from syspublications where name = @my_publication)
where
	art.[name] is null
";

        /// <summary>
        /// The filters on art make the left join behave as an inner join. anaArticles and
        /// anaCompany are left out of the result.
        /// </summary>
        private string SQLGetArticles = @"declare @my_article varchar(max), @my_publication varchar(max)

/*PARAMETERS*/
set @my_publication = '{0}'


select
	[article]
from
(
select a.[article] from [anaArticles] a
UNION ALL
select 
	c.[Name] + '$' + a.[article] as [article table] 
from 
	[anaArticles] a
cross join
	[anaCompany] c
) a
join
	sysobjects obj on
		obj.id = object_id(a.[article])
left join
	sysarticles art on
		art.[name] = a.[article]
where
	art.[pubid] in (select [pubid] from syspublications where name = @my_publication)
	and not art.[name] is null
    and not art.[name] in ('anaArticles', 'anaCompany')
";

        /// <summary>
        /// {0} must be 0 or 1. With 0, each new article gets sync type replication support only and
        /// is subscribed on its own. With 1, the sync type is automatic and the subscription names
        /// no article, which sp_addsubscription treats as all articles. {1} is the publication, {2}
        /// the subscriber, {3} the subscriber database, and {4} is appended after the joins to
        /// filter the cursor. An article is skipped when any sysarticles row already has it as
        /// destination table, so a rerun adds only new ones. For article T, the commands name
        /// sp_repl_ins_T, sp_repl_upd_T and sp_repl_del_T.
        /// </summary>
        private string SQLAddArticles = @"declare @my_article varchar(max), @my_publication varchar(max), @my_subscriber varchar(max), @ri_db varchar(max)
declare @ins_proc varchar(max), @upd_proc varchar(max), @del_proc varchar(max), @init bit, @my_sync_type varchar(max)


/*PARAMETERS*/
set @init = {0} -- 0 = NIET Initieel, 1 = Initieel.
set @my_publication = '{1}'
--set @my_article = 'Quanoria Mode$RetData Aggregation Setup'
set @my_subscriber = '{2}'
set @ri_db = '{3}'


set @my_sync_type = 'replication support only'
if @init = 1
begin
	set @my_sync_type = 'automatic'
end

declare @refresh bit
set @refresh = 0

declare art_cur cursor for
select
	[article]
from
(
select a.[article] from [anaArticles] a
UNION ALL
select 
	c.[Name] + '$' + a.[article] as [article table] 
from 
	[anaArticles] a
cross join
	[anaCompany] c
) a
join
	sysobjects obj on
		obj.id = object_id(a.[article])
{4}

open art_cur
fetch next from art_cur into @my_article
while @@fetch_status = 0
begin

	/*ADD ARTICLE*/
	if not exists (select * from sysarticles where [dest_table] = @my_article)
	begin
		print 'Add article [' + @my_article + ']'
	
		set @ins_proc = 'CALL sp_repl_ins_' + @my_article
		set @upd_proc = 'SCALL sp_repl_upd_' + @my_article
		set @del_proc = 'CALL sp_repl_del_' + @my_article
		exec sp_addarticle @publication = @my_publication, @article = @my_article, @source_owner = N'dbo', @source_object = @my_article, @type = N'logbased', @description = N'', @creation_script = N'', @pre_creation_cmd = N'drop', @schema_option = 0x0000000008034097, @identityrangemanagementoption = N'manual', @destination_table = @my_article, @destination_owner = N'dbo', @status = 24, @vertical_partition = N'false', @ins_cmd = @ins_proc, @del_cmd = @del_proc, @upd_cmd = @upd_proc--, @force_invalidate_snapshot = N'1'

		if @init = 0
		begin
			exec sp_addsubscription @publication = @my_publication, @subscriber = @my_subscriber, @destination_db = @ri_db, @subscription_type = N'Push', @sync_type = @my_sync_type, @article = @my_article, @update_mode = N'read only', @subscriber_type = 0
		end
        else
        begin
            exec sp_addsubscription @publication = @my_publication, @subscriber = @my_subscriber, @destination_db = @ri_db, @subscription_type = N'Push', @sync_type = @my_sync_type/*, @article = @my_article*/, @update_mode = N'read only', @subscriber_type = 0
        end
		
		set @refresh = 1
	end

	fetch next from art_cur into @my_article
end
close art_cur
deallocate art_cur

if @refresh = 1
begin
	if exists (select * from syssubscriptions)
	begin
		print 'refresh subscriptions'
		exec sp_refreshsubscriptions @publication = @my_publication
	end
end
";

        /// <summary>
        /// The subscription to an article is dropped before the article, because sp_droparticle
        /// will not remove an article that still has subscriptions. {2} is appended as an extra
        /// filter on the article list.
        /// </summary>
        private string SQLDropArticles = @"declare @my_article varchar(max), @my_publication varchar(max), @my_subscriber varchar(max)

/*PARAMETERS*/
set @my_publication = '{0}'
set @my_subscriber = '{1}'

declare art_cur cursor for
select
	[Name]
from
	sysarticles
where
	[pubid] in (select [pubid] from syspublications where name = @my_publication)
	and [Name] != 'anaArticles' --minstens 1 article moet behouden worden anders word subscription verwijderd.
    {2}

open art_cur

fetch next from art_cur into @my_article
while @@fetch_status = 0
begin

	print @my_article
	exec sp_dropsubscription @publication = @my_publication, @article = @my_article, @subscriber = @my_subscriber
	exec sp_droparticle @publication = @my_publication, @article = @my_article --, @force_invalidate_snapshot = 1	

	fetch next from art_cur into @my_article
end

close art_cur
deallocate art_cur";

        /// <summary>
        /// AND binds tighter than OR, so this reads as two separate conditions. Only the Item
        /// Ledger Entry Snapshot conversion table is kept. Every user table starting with tmp is
        /// dropped.
        /// </summary>
        private string SQLDropUnusedTables = @"declare @table varchar(max), @query varchar(max)
declare tab_cur cursor for
select 
	[name] 
from 
	sysobjects 
where 
	xtype = 'U' and [name] like 'ana$Conversie_NL$%' and not [name] like 'ana$Conversie_NL$Item Ledger Entry Snapshot'
	or 
	xtype = 'U' and [name] like 'tmp%' 
	
open tab_cur

fetch next from tab_cur into @table
while @@fetch_status = 0
begin
	set @query = 'drop table ['	+ @table + ']'
	exec(@query)

	fetch next from tab_cur into @table
end

close tab_cur
deallocate tab_cur";
        /// <summary>
        /// Drops every user table of the form ana$Company$Name; "Update Installatie" builds them anew.
        /// </summary>
        private string queryDropAnaTables = @"declare @table varchar(max), @query varchar(max)
declare tab_cur cursor for
select [name] from sysobjects where xtype = 'U' and [name] like 'ana$%$%'

open tab_cur

fetch next from tab_cur into @table
while @@fetch_status = 0
begin
	set @query = 'drop table ['	+ @table + ']'
	exec(@query)

	fetch next from tab_cur into @table
end

close tab_cur
deallocate tab_cur";
        /// <summary>
        /// No step id is given, so the step is appended after the existing ones. Action 1 ends the
        /// job reporting success and action 2 ends it reporting failure.
        /// </summary>
        private string SQLAddJobStepFoto = @"EXEC msdb.dbo.sp_add_jobstep @job_name=N'{0}', @step_name=N'Copy Foto', 
		@cmdexec_success_code=0, 
		@on_success_action=1, 
		@on_fail_action=2, 
		@retry_attempts=0, 
		@retry_interval=0, 
		@os_run_priority=0, @subsystem=N'CmdExec', 
		@command=N'C:\ana\copyfoto.cmd
', 
		@database_name=N'master', 
		@flags=0";
        /// <summary>
        /// The _ in the pattern is a single-character wildcard.
        /// </summary>
        private string SQLDropProc_sp_post_processing = @"declare @query varchar(max), @name varchar(max)
declare sp_cur cursor for
select [name] from sysobjects where name like '%$sp_post_processing'

open sp_cur
fetch next from sp_cur into @name
while @@fetch_status = 0
begin
	set @query = 'drop proc [' + RTRIM(@name) + ']'
	exec(@query)
	fetch next from sp_cur into @name
end
close sp_cur
deallocate sp_cur";

        /// <summary>
        /// Triggers ending in objecttracking or $tr_ri_ml, and tr_ri_company, are kept. All other
        /// tr_ri_ triggers are dropped.
        /// </summary>
        private string SQLDropTriggers = @"declare @trigger varchar(max), @query varchar(max)
declare retr cursor for
select
	--[name]
	--object_name([parent_obj]) as [Table]
	[name] as [Trigger]
from
	sysobjects
where
	[type] = 'TR'
	and [Name] like '%tr_ri_%'
	and not [Name] like '%objecttracking'
	and not [Name] like '%$tr_ri_ml'
	and not [Name] like 'tr_ri_company'

open retr
fetch next from retr into @trigger
while @@fetch_status = 0
begin
	set @query = 'drop trigger [' + rtrim(@trigger) + ']'
	exec(@query)
	fetch next from retr into @trigger
end 
close retr
deallocate retr";
        /// <summary>
        /// This contains GO separators, so it has to go through an executor that splits batches. A
        /// plain SqlCommand rejects GO. Each batch redeclares its variables because a batch
        /// boundary ends their scope.
        /// </summary>
        private string SQLDropViewsAndProcedures = @"declare @name varchar(max), @query varchar(max)
declare view_cur cursor for
select [name] from sys.views where not name in ('anaSubscriptions')
open view_cur
fetch next from view_cur into @name
while @@fetch_status = 0
begin
	set @query = 'drop view [' + RTRIM(@name) + ']'
	exec(@query)
	fetch next from view_cur into @name
end
close view_cur
deallocate view_cur
GO

declare @name varchar(max), @query varchar(max)
declare proc_cur cursor for
select name from sys.procedures where not name in ('sp_create', 'sp_update', 'sp_create_pln', 'sp_create_lts', 'sp_create_indexes', 'sp_JobRunState', 'sp_start_job_and_wait', 'sp_create_mw', 'sp_create_mw_dim', 'sp_create_mw_indexes') and name not like 'sp_repl%' and name not like 'sav_%' and name not like 'sp_create%' and name not like '%$sp_post_processing_mw'
open proc_cur
fetch next from proc_cur into @name
while @@fetch_status = 0
begin
	set @query = 'drop proc [' + RTRIM(@name) + ']'
	exec(@query)
	fetch next from proc_cur into @name
end
close proc_cur
deallocate proc_cur
GO";

        /// <summary>
        /// {0} is the database ID. S-1-1-0 is the well-known Everyone SID, so every Windows user
        /// becomes a member of the Standard role.
        /// </summary>
        private string XMLACreateStandardRole = @"<Create xmlns=""http://schemas.microsoft.com/analysisservices/2003/engine"">
    <ParentObject>
        <DatabaseID>{0}</DatabaseID>
    </ParentObject>
    <ObjectDefinition>
        <Role xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:ddl2=""http://schemas.microsoft.com/analysisservices/2003/engine/2"" xmlns:ddl2_2=""http://schemas.microsoft.com/analysisservices/2003/engine/2/2"" xmlns:ddl100_100=""http://schemas.microsoft.com/analysisservices/2008/engine/100/100"">
            <ID>Standard</ID>
            <Name>Standard</Name>
            <Members>
                <Member>
                    <Name>Everyone</Name>
                    <Sid>S-1-1-0</Sid>
                </Member>
            </Members>
        </Role>
    </ObjectDefinition>
</Create>
";

        /// <summary>
        /// ObjectExpansion ObjectProperties changes only the listed server properties. {0} is the
        /// server ID and name, {1} the backup folder, {2} the data folder and {3} the log folder.
        /// </summary>
        private string XMLAUpdateLocations = @"<Alter AllowCreate=""true"" ObjectExpansion=""ObjectProperties"" xmlns=""http://schemas.microsoft.com/analysisservices/2003/engine"">
  <Object />
  <ObjectDefinition>
    <Server xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:ddl2=""http://schemas.microsoft.com/analysisservices/2003/engine/2"" xmlns:ddl2_2=""http://schemas.microsoft.com/analysisservices/2003/engine/2/2"" xmlns:ddl100_100=""http://schemas.microsoft.com/analysisservices/2008/engine/100/100"">
      <ID>{0}</ID>
      <Name>{0}</Name>
      <ServerProperties>
        <ServerProperty>
          <Name>BackupDir</Name>
          <Value>{1}</Value>
        </ServerProperty>
        <ServerProperty>
          <Name>DataDir</Name>
          <Value>{2}</Value>
        </ServerProperty>
        <ServerProperty>
          <Name>LogDir</Name>
          <Value>{3}</Value>
        </ServerProperty>
        <ServerProperty>
          <Name>ExternalConnectionTimeout</Name>
          <Value>360</Value>
        </ServerProperty>
        <ServerProperty>
          <Name>ExternalCommandTimeout</Name>
          <Value>7200</Value>
        </ServerProperty>
        <ServerProperty>
          <Name>Network\Listener\IPV4Support</Name>
          <Value>2</Value>
        </ServerProperty>
      </ServerProperties>
    </Server>
  </ObjectDefinition>
</Alter>";

        /// <summary>
        /// {0} is the server, {1} the Analysis Services database ID and {2} the job name. There is
        /// no GO, so this runs as a single batch.
        /// </summary>
        private string SQLCreatePriceJob = @"
USE [msdb]

DECLARE @jobId BINARY(16)
EXEC  msdb.dbo.sp_add_job @job_name=N'{2}', 
		@enabled=1, 
		@notify_level_eventlog=0, 
		@notify_level_email=2, 
		@notify_level_netsend=2, 
		@notify_level_page=2, 
		@delete_level=0, 
		@description=N'Weekly Process Prices', 
		@category_name=N'[Uncategorized (Local)]', 
		@owner_login_name=N'sa', @job_id = @jobId OUTPUT
select @jobId

EXEC msdb.dbo.sp_add_jobserver @job_name=N'{2}', @server_name = N'{0}'

USE [msdb]

EXEC msdb.dbo.sp_add_jobstep @job_name=N'{2}', @step_name=N'ILE Sales Price', 
		@step_id=1, 
		@cmdexec_success_code=0, 
		@on_success_action=3, 
		@on_fail_action=3, 
		@retry_attempts=0, 
		@retry_interval=0, 
		@os_run_priority=0, @subsystem=N'ANALYSISCOMMAND', 
		@command=N'<Batch xmlns=""http://schemas.microsoft.com/analysisservices/2003/engine"">
  <Parallel>
    <Process xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:ddl2=""http://schemas.microsoft.com/analysisservices/2003/engine/2"" xmlns:ddl2_2=""http://schemas.microsoft.com/analysisservices/2003/engine/2/2"" xmlns:ddl100_100=""http://schemas.microsoft.com/analysisservices/2008/engine/100/100"" xmlns:ddl200=""http://schemas.microsoft.com/analysisservices/2010/engine/200"" xmlns:ddl200_200=""http://schemas.microsoft.com/analysisservices/2010/engine/200/200"">
      <Object>
        <DatabaseID>{1}</DatabaseID>
        <CubeID>Logistics</CubeID>
        <MeasureGroupID>ILE Sales Price</MeasureGroupID>
      </Object>
      <Type>ProcessFull</Type>
      <WriteBackTableCreation>UseExisting</WriteBackTableCreation>
    </Process>
  </Parallel>
</Batch>', 
		@server=N'{0}', 
		@database_name=N'master', 
		@flags=0

USE [msdb]

EXEC msdb.dbo.sp_add_jobstep @job_name=N'{2}', @step_name=N'ILEPP', 
		@step_id=2, 
		@cmdexec_success_code=0, 
		@on_success_action=1, 
		@on_fail_action=2, 
		@retry_attempts=0, 
		@retry_interval=0, 
		@os_run_priority=0, @subsystem=N'ANALYSISCOMMAND', 
		@command=N'<Batch xmlns=""http://schemas.microsoft.com/analysisservices/2003/engine"">
  <Parallel>
    <Process xmlns:xsd=""http://www.w3.org/2001/XMLSchema"" xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance"" xmlns:ddl2=""http://schemas.microsoft.com/analysisservices/2003/engine/2"" xmlns:ddl2_2=""http://schemas.microsoft.com/analysisservices/2003/engine/2/2"" xmlns:ddl100_100=""http://schemas.microsoft.com/analysisservices/2008/engine/100/100"" xmlns:ddl200=""http://schemas.microsoft.com/analysisservices/2010/engine/200"" xmlns:ddl200_200=""http://schemas.microsoft.com/analysisservices/2010/engine/200/200"">
      <Object>
        <DatabaseID>{1}</DatabaseID>
        <CubeID>Logistics</CubeID>
        <MeasureGroupID>ILEPP</MeasureGroupID>
      </Object>
      <Type>ProcessFull</Type>
      <WriteBackTableCreation>UseExisting</WriteBackTableCreation>
    </Process>
  </Parallel>
</Batch>', 
		@server=N'{0}', 
		@database_name=N'master', 
		@flags=0

USE [msdb]

EXEC msdb.dbo.sp_update_job @job_name=N'{2}', 
		@enabled=1, 
		@start_step_id=1, 
		@notify_level_eventlog=0, 
		@notify_level_email=2, 
		@notify_level_netsend=2, 
		@notify_level_page=2, 
		@delete_level=0, 
		@description=N'Weekly Process Prices', 
		@category_name=N'[Uncategorized (Local)]', 
		@owner_login_name=N'sa', 
		@notify_email_operator_name=N'', 
		@notify_netsend_operator_name=N'', 
		@notify_page_operator_name=N''

USE [msdb]

DECLARE @schedule_id int
EXEC msdb.dbo.sp_add_jobschedule @job_name=N'{2}', @name=N'Weekly Process Prices', 
		@enabled=1, 
		@freq_type=8, 
		@freq_interval=1, 
		@freq_subday_type=1, 
		@freq_subday_interval=0, 
		@freq_relative_interval=0, 
		@freq_recurrence_factor=1, 
		@active_start_date=20130708, 
		@active_end_date=99991231, 
		@active_start_time=90000, 
		@active_end_time=235959, @schedule_id = @schedule_id OUTPUT
select @schedule_id
";

        /// <summary>
        /// {0} is the Analysis Services server and {1} the SQL database. {2} is the backup folder
        /// without a trailing backslash, since the template adds it. {3} is the Analysis Services
        /// database ID and {5} the job name.
        /// </summary>
        private string SQLCreateBackupJob = @"
/****** Object:  Job [{5}]    Script Date: 05/10/2010 14:56:51 ******/
BEGIN TRANSACTION
DECLARE @ReturnCode INT
SELECT @ReturnCode = 0
/****** Object:  JobCategory [[Uncategorized (Local)]]]    Script Date: 05/10/2010 14:56:51 ******/
IF NOT EXISTS (SELECT name FROM msdb.dbo.syscategories WHERE name=N'[Uncategorized (Local)]' AND category_class=1)
BEGIN
EXEC @ReturnCode = msdb.dbo.sp_add_category @class=N'JOB', @type=N'LOCAL', @name=N'[Uncategorized (Local)]'
IF (@@ERROR <> 0 OR @ReturnCode <> 0) GOTO QuitWithRollback

END

DECLARE @jobId BINARY(16)
EXEC @ReturnCode =  msdb.dbo.sp_add_job @job_name=N'{5}', 
		@enabled=1, 
		@notify_level_eventlog=0, 
		@notify_level_email=0, 
		@notify_level_netsend=0, 
		@notify_level_page=0, 
		@delete_level=0, 
		@description=N'No description available.', 
		@category_name=N'[Uncategorized (Local)]', 
		@owner_login_name=N'sa', @job_id = @jobId OUTPUT
IF (@@ERROR <> 0 OR @ReturnCode <> 0) GOTO QuitWithRollback
/****** Object:  Step [1]    Script Date: 05/10/2010 14:56:51 ******/
EXEC @ReturnCode = msdb.dbo.sp_add_jobstep @job_id=@jobId, @step_name=N'1', 
		@step_id=1, 
		@cmdexec_success_code=0, 
		@on_success_action=3, 
		@on_success_step_id=0, 
		@on_fail_action=3, 
		@on_fail_step_id=0, 
		@retry_attempts=0, 
		@retry_interval=0, 
		@os_run_priority=0, @subsystem=N'TSQL', 
		@command=N'BACKUP DATABASE [{1}] TO  DISK = N''{2}\{1}.bak'' WITH NOFORMAT, INIT,  NAME = N''NA-Full Database Backup'', SKIP, NOREWIND, NOUNLOAD{4},  STATS = 10
GO
', 
		@database_name=N'master', 
		@flags=0
IF (@@ERROR <> 0 OR @ReturnCode <> 0) GOTO QuitWithRollback
/****** Object:  Step [2]    Script Date: 05/10/2010 14:56:51 ******/
EXEC @ReturnCode = msdb.dbo.sp_add_jobstep @job_id=@jobId, @step_name=N'2', 
		@step_id=2, 
		@cmdexec_success_code=0, 
		@on_success_action=3, 
		@on_success_step_id=0, 
		@on_fail_action=3, 
		@on_fail_step_id=0, 
		@retry_attempts=0, 
		@retry_interval=0, 
		@os_run_priority=0, @subsystem=N'ANALYSISCOMMAND', 
		@command=N'<Backup xmlns=""http://schemas.microsoft.com/analysisservices/2003/engine"">
  <Object>
    <DatabaseID>{3}</DatabaseID>
  </Object>
  <File>{2}\olap\{3}.abf</File>
  <AllowOverwrite>true</AllowOverwrite>
</Backup>', 
		@server=N'{0}', 
		@database_name=N'master', 
		@flags=0
IF (@@ERROR <> 0 OR @ReturnCode <> 0) GOTO QuitWithRollback
/****** Object:  Step [3]    Script Date: 05/10/2010 14:56:51 ******/
EXEC @ReturnCode = msdb.dbo.sp_add_jobstep @job_id=@jobId, @step_name=N'3', 
		@step_id=3, 
		@cmdexec_success_code=0, 
		@on_success_action=3, 
		@on_success_step_id=0, 
		@on_fail_action=3, 
		@on_fail_step_id=0, 
		@retry_attempts=0, 
		@retry_interval=0, 
		@os_run_priority=0, @subsystem=N'TSQL', 
		@command=N'BACKUP DATABASE [ReportServer$LORROLIO] TO  DISK = N''{2}\ReportServer.bak'' WITH NOFORMAT, INIT,  NAME = N''ReportServer-Full Database Backup'', SKIP, NOREWIND, NOUNLOAD{4},  STATS = 10
GO
', 
		@database_name=N'master', 
		@flags=0
IF (@@ERROR <> 0 OR @ReturnCode <> 0) GOTO QuitWithRollback
/****** Object:  Step [4]    Script Date: 05/10/2010 14:56:51 ******/
EXEC @ReturnCode = msdb.dbo.sp_add_jobstep @job_id=@jobId, @step_name=N'4', 
		@step_id=4, 
		@cmdexec_success_code=0, 
		@on_success_action=1, 
		@on_success_step_id=0, 
		@on_fail_action=2, 
		@on_fail_step_id=0, 
		@retry_attempts=0, 
		@retry_interval=0, 
		@os_run_priority=0, @subsystem=N'TSQL', 
		@command=N'BACKUP DATABASE [ReportServer$LORROLIOTempDB] TO  DISK = N''{2}\ReportServerTempDB.bak'' WITH NOFORMAT, INIT,  NAME = N''ReportServerTempDB-Full Database Backup'', SKIP, NOREWIND, NOUNLOAD{4},  STATS = 10
GO
', 
		@database_name=N'master', 
		@flags=0
IF (@@ERROR <> 0 OR @ReturnCode <> 0) GOTO QuitWithRollback
EXEC @ReturnCode = msdb.dbo.sp_update_job @job_id = @jobId, @start_step_id = 1
IF (@@ERROR <> 0 OR @ReturnCode <> 0) GOTO QuitWithRollback
EXEC @ReturnCode = msdb.dbo.sp_add_jobschedule @job_id=@jobId, @name=N'Weekly Backup', 
		@enabled=1, 
		@freq_type=8, 
		@freq_interval=1, 
		@freq_subday_type=1, 
		@freq_subday_interval=0, 
		@freq_relative_interval=0, 
		@freq_recurrence_factor=1, 
		@active_start_date=20100510, 
		@active_end_date=99991231, 
		@active_start_time=60000, 
		@active_end_time=235959, 
		@schedule_uid=N'7bbdc813-7633-46f1-b16f-5f3fc11c75f3'
IF (@@ERROR <> 0 OR @ReturnCode <> 0) GOTO QuitWithRollback
EXEC @ReturnCode = msdb.dbo.sp_add_jobserver @job_id = @jobId, @server_name = N'(local)'
IF (@@ERROR <> 0 OR @ReturnCode <> 0) GOTO QuitWithRollback
COMMIT TRANSACTION
GOTO EndSave
QuitWithRollback:
    IF (@@TRANCOUNT > 0) ROLLBACK TRANSACTION
EndSave:
";

        /// <summary>
        /// This is the same as SQLCreateBackupJob with only the Analysis Services backup step,
        /// which ends the job.
        /// </summary>
        private string SQLCreateBackupJobSSAS = @"
/****** Object:  Job [{5}]    Script Date: 05/10/2010 14:56:51 ******/
BEGIN TRANSACTION
DECLARE @ReturnCode INT
SELECT @ReturnCode = 0
/****** Object:  JobCategory [[Uncategorized (Local)]]]    Script Date: 05/10/2010 14:56:51 ******/
IF NOT EXISTS (SELECT name FROM msdb.dbo.syscategories WHERE name=N'[Uncategorized (Local)]' AND category_class=1)
BEGIN
EXEC @ReturnCode = msdb.dbo.sp_add_category @class=N'JOB', @type=N'LOCAL', @name=N'[Uncategorized (Local)]'
IF (@@ERROR <> 0 OR @ReturnCode <> 0) GOTO QuitWithRollback

END

DECLARE @jobId BINARY(16)
EXEC @ReturnCode =  msdb.dbo.sp_add_job @job_name=N'{5}', 
		@enabled=1, 
		@notify_level_eventlog=0, 
		@notify_level_email=0, 
		@notify_level_netsend=0, 
		@notify_level_page=0, 
		@delete_level=0, 
		@description=N'No description available.', 
		@category_name=N'[Uncategorized (Local)]', 
		@owner_login_name=N'sa', @job_id = @jobId OUTPUT
IF (@@ERROR <> 0 OR @ReturnCode <> 0) GOTO QuitWithRollback
/****** Object:  Step [1]    Script Date: 05/10/2010 14:56:51 ******/
EXEC @ReturnCode = msdb.dbo.sp_add_jobstep @job_id=@jobId, @step_name=N'1', 
		@step_id=1, 
		@cmdexec_success_code=0, 
		@on_success_action=1, 
		@on_success_step_id=0, 
		@on_fail_action=2, 
		@on_fail_step_id=0, 
		@retry_attempts=0, 
		@retry_interval=0, 
		@os_run_priority=0, @subsystem=N'ANALYSISCOMMAND', 
		@command=N'<Backup xmlns=""http://schemas.microsoft.com/analysisservices/2003/engine"">
  <Object>
    <DatabaseID>{3}</DatabaseID>
  </Object>
  <File>{2}\olap\{3}.abf</File>
  <AllowOverwrite>true</AllowOverwrite>
</Backup>', 
		@server=N'{0}', 
		@database_name=N'master', 
		@flags=0
IF (@@ERROR <> 0 OR @ReturnCode <> 0) GOTO QuitWithRollback
EXEC @ReturnCode = msdb.dbo.sp_update_job @job_id = @jobId, @start_step_id = 1
IF (@@ERROR <> 0 OR @ReturnCode <> 0) GOTO QuitWithRollback
EXEC @ReturnCode = msdb.dbo.sp_add_jobschedule @job_id=@jobId, @name=N'Weekly Backup', 
		@enabled=1, 
		@freq_type=8, 
		@freq_interval=1, 
		@freq_subday_type=1, 
		@freq_subday_interval=0, 
		@freq_relative_interval=0, 
		@freq_recurrence_factor=1, 
		@active_start_date=20100510, 
		@active_end_date=99991231, 
		@active_start_time=60000, 
		@active_end_time=235959, 
		@schedule_uid=N'7bbdc813-7633-46f1-b16f-5f3fc11c75f3'
IF (@@ERROR <> 0 OR @ReturnCode <> 0) GOTO QuitWithRollback
EXEC @ReturnCode = msdb.dbo.sp_add_jobserver @job_id = @jobId, @server_name = N'(local)'
IF (@@ERROR <> 0 OR @ReturnCode <> 0) GOTO QuitWithRollback
COMMIT TRANSACTION
GOTO EndSave
QuitWithRollback:
    IF (@@TRANCOUNT > 0) ROLLBACK TRANSACTION
EndSave:
";

        /// <summary>
        /// The GO lines require a batch-splitting executor.
        /// </summary>
        private string SQLDropJob = @"USE [msdb]
GO
EXEC msdb.dbo.sp_delete_job @job_name='{0}', @delete_unused_schedule=1
GO
";

        /// <summary>
        /// The SSIS step runs the package stored under the msdb root with the same name as the job
        /// ({1}) on server {0}. No schedule is added.
        /// </summary>
        private string SQLCreateJob = @"USE [msdb]
GO
DECLARE @jobId BINARY(16)
EXEC  msdb.dbo.sp_add_job @job_name=N'{1}', 
		@enabled=1, 
		@notify_level_eventlog=0, 
		@notify_level_email=2, 
		@notify_level_netsend=2, 
		@notify_level_page=2, 
		@delete_level=0, 
		@description=N'LORROLIO RI Processing Job', 
		@category_name=N'[Uncategorized (Local)]', 
		@owner_login_name=N'sa', @job_id = @jobId OUTPUT
select @jobId
GO
EXEC msdb.dbo.sp_add_jobserver @job_name=N'{1}', @server_name = N'{0}'
GO
USE [msdb]
GO
EXEC msdb.dbo.sp_add_jobstep @job_name=N'{1}', @step_name=N'1', 
		@step_id=1, 
		@cmdexec_success_code=0, 
		@on_success_action=1, 
		@on_fail_action=2, 
		@retry_attempts=0, 
		@retry_interval=0, 
		@os_run_priority=0, @subsystem=N'SSIS', 
		@command=N'/SQL ""\{1}"" /SERVER ""{0}"" /CHECKPOINTING OFF /REPORTING E', 
		@database_name=N'master', 
		@flags=0
GO
USE [msdb]
GO
EXEC msdb.dbo.sp_update_job @job_name=N'{1}', 
		@enabled=1, 
		@start_step_id=1, 
		@notify_level_eventlog=0, 
		@notify_level_email=2, 
		@notify_level_netsend=2, 
		@notify_level_page=2, 
		@delete_level=0, 
		@description=N'LORROLIO RI Processing Job', 
		@category_name=N'[Uncategorized (Local)]', 
		@owner_login_name=N'sa', 
		@notify_email_operator_name=N'', 
		@notify_netsend_operator_name=N'', 
		@notify_page_operator_name=N''
GO
";

        /// <summary>
        /// {4} is both the step name and the step id. sp_add_jobstep accepts an id of at most the
        /// current step count plus 1, so steps have to be added in order from 1. {0} is not used in
        /// this template.
        /// </summary>
        private string SQLCreateJobStep = @"
USE [msdb]
GO
EXEC msdb.dbo.sp_add_jobstep @job_name=N'{1}', @step_name=N'{4}', 
		@step_id={4}, 
		@cmdexec_success_code=0, 
		@on_success_action=3, 
		@on_fail_action=3, 
		@retry_attempts=0, 
		@retry_interval=0, 
		@os_run_priority=0, @subsystem=N'TSQL', 
		@command=N'EXEC dbo.sp_start_job_and_wait ''{2}''', 
		@database_name=N'{3}', 
		@flags=0
GO
";

        /// <summary>
        /// {0} is the job name and {1} the step id, which has to be one more than the job's current
        /// step count. Success action 1 and failure action 2 both end the job, so this step belongs
        /// after the SQLCreateJobStep steps, whose action 3 moves on to the next step. Like those
        /// steps, it holds GO lines and needs a batch-splitting executor.
        /// </summary>
        private string SQLCreateJobStepFoto = @"
USE [msdb]
GO
EXEC msdb.dbo.sp_add_jobstep @job_name=N'{0}', @step_name=N'foto', 
		@step_id={1}, 
		@cmdexec_success_code=0, 
		@on_success_action=1, 
		@on_fail_action=2, 
		@retry_attempts=0, 
		@retry_interval=0, 
		@os_run_priority=0, @subsystem=N'CmdExec', 
		@command=N'c:\ana\copyfoto.cmd', 
		@database_name=N'master', 
		@flags=0
GO
";

        /// <summary>
        /// {2} is the daily start time as an HHMMSS integer: 23000 means 02:30:00. The job gets a
        /// start step id of 1 but no steps here. Steps are added afterwards with SQLCreateJobStep.
        /// </summary>
        private string SQLCreateJobUpdateAnalysis = @"USE [msdb]
GO
DECLARE @jobId BINARY(16)
EXEC  msdb.dbo.sp_add_job @job_name=N'{1}', 
		@enabled=1, 
		@notify_level_eventlog=0, 
		@notify_level_email=2, 
		@notify_level_netsend=2, 
		@notify_level_page=2, 
		@delete_level=0, 
		@description=N'LORROLIO RI Main Processing Job', 
		@category_name=N'[Uncategorized (Local)]', 
		@owner_login_name=N'sa', @job_id = @jobId OUTPUT
select @jobId
GO
EXEC msdb.dbo.sp_add_jobserver @job_name=N'{1}', @server_name = N'{0}'
GO
USE [msdb]
GO
EXEC msdb.dbo.sp_update_job @job_name=N'{1}', 
		@enabled=1, 
		@start_step_id=1, 
		@notify_level_eventlog=0, 
		@notify_level_email=2, 
		@notify_level_netsend=2, 
		@notify_level_page=2, 
		@delete_level=0, 
		@description=N'LORROLIO RI Main Processing Job', 
		@category_name=N'[Uncategorized (Local)]', 
		@owner_login_name=N'sa', 
		@notify_email_operator_name=N'', 
		@notify_netsend_operator_name=N'', 
		@notify_page_operator_name=N''
GO
USE [msdb]
GO
DECLARE @schedule_id int
EXEC msdb.dbo.sp_add_jobschedule @job_name=N'{1}', @name=N'Daily Analysis', 
        @enabled=1, 
        @freq_type=4, 
        @freq_interval=1, 
        @freq_subday_type=1, 
        @freq_subday_interval=0, 
        @freq_relative_interval=0, 
        @freq_recurrence_factor=1, 
        @active_start_date=20100510, 
        @active_end_date=99991231, 
        @active_start_time={2}, 
        @active_end_time=235959, @schedule_id = @schedule_id OUTPUT
select @schedule_id
GO
";

        /// <summary>
        /// The job name Update Analysis and the schedule name Daily Analysis are fixed here and in
        /// SQLCheckRERIEstafette. They must match the names used with SQLCreateJobUpdateAnalysis.
        /// </summary>
        private string SQLDeleteScheduleUpdateAnalysis = @"
USE [msdb]
GO
EXEC msdb.dbo.sp_detach_schedule @job_name=N'Update Analysis', @schedule_name=N'Daily Analysis', @delete_unused_schedule=1
GO

";

        /// <summary>
        /// {0} is the database and {1} the company prefix of the scheduler tables. When a scheduler
        /// step of that object type and number exists, the agent's Daily Analysis schedule is
        /// removed. That step and its job are then set to enabled, whatever their current Enabled
        /// value.
        /// </summary>
        private string SQLCheckRERIEstafette = @"
USE [{0}]
GO

IF EXISTS
(
SELECT *
FROM   [{1}$RetJob Scheduler Job Step] STEP
JOIN   [{1}$RetJob Scheduler Job] JOB
ON     JOB.[Code] = STEP.[Job Code]
WHERE  
    --JOB.[Enabled] = 1
    --AND STEP.[Enabled] = 1
    --AND    
    STEP.[Object Type] = 5
    AND STEP.[Object No_] = 11019454
)
BEGIN
    --Delete Schedule.
    EXEC msdb.dbo.sp_detach_schedule @job_name=N'Update Analysis', @schedule_name=N'Daily Analysis', @delete_unused_schedule=1

    --Enable RE Estafette.
    update STEP
    set STEP.[Enabled] = 1
    FROM   [{1}$RetJob Scheduler Job Step] STEP
    WHERE  
        --JOB.[Enabled] = 1
        --AND STEP.[Enabled] = 1
        STEP.[Object Type] = 5
        AND STEP.[Object No_] = 11019454

    update JOB
    set JOB.[Enabled] = 1
    FROM   [{1}$RetJob Scheduler Job Step] STEP
    JOIN   [{1}$RetJob Scheduler Job] JOB
    ON     JOB.[Code] = STEP.[Job Code]
    WHERE  
        --JOB.[Enabled] = 1
        --AND STEP.[Enabled] = 1
        STEP.[Object Type] = 5
        AND STEP.[Object No_] = 11019454
END
GO


";

        /// <summary>
        /// Unlike SQLDropViewsAndProcedures, this also drops anaSubscriptions.
        /// </summary>
        private string SQLDropViews = @"declare @name varchar(max), @query varchar(max)
declare view_cur cursor for
select name from sysobjects where xtype = 'V'
open view_cur
fetch next from view_cur into @name
while @@FETCH_STATUS = 0
begin
	set @query = 'drop view [' + rtrim(@name) + ']'
	exec(@query)
	fetch next from view_cur into @name
end
close view_cur
deallocate view_cur";

        /// <summary>
        /// {0} is quoted right after the first -E, {1} is quoted after -S, and {2} follows -d
        /// without quotes. The -E switch appears twice in the resulting argument line.
        /// </summary>
        private string SSMS_para = "-E \"{0}\" -S \"{1}\" -d {2} -E";

        /// <summary>
        /// The RERI prefix here matches the 4-character check in SQLGetRealRE.
        /// </summary>
        private string SQLDropSubscription = "exec sys.sp_dropsubscription @publication = N'RERI {0}', @article = N'all', @subscriber = N'{1}'";

        /// <summary>
        /// Runs in the distribution database. {0} is the publisher, {1} the publisher database, {2}
        /// the publication, {3} the subscriber and {4} the subscriber database, and together they
        /// pick the push subscription whose distribution agent is stopped.
        /// SQLStartDistributionAgent and SQLDistributionAgentStatus take the same five values in
        /// the same order, so one set of values serves all three.
        /// </summary>
        private string SQLStopDistributionAgent = @"use [distribution]
exec sys.sp_MSstopdistribution_agent @publisher='{0}', @publisher_db='{1}', @publication = '{2}', @subscriber='{3}', @subscriber_db='{4}'";

        /// <summary>
        /// Takes only the publisher-side values: {0} publisher, {1} publisher database and {2}
        /// publication. A publication has a single snapshot agent whatever its number of
        /// subscribers.
        /// </summary>
        private string SQLStopSnapshotAgent = @"use [distribution]
exec sys.sp_MSstopsnapshot_agent @publisher='{0}', @publisher_db='{1}', @publication = '{2}'
";

        /// <summary>
        /// This is the counterpart of SQLStopDistributionAgent with identical slots, so a stop and
        /// a later start can be built from the same five values. Progress after the start can be
        /// read with SQLDistributionAgentStatus, whose Status column shows, for example, code 3 as
        /// In progress and code 6 as Fail.
        /// </summary>
        private string SQLStartDistributionAgent = @"use [distribution] 
exec sys.sp_MSstartdistribution_agent @publisher='{0}', @publisher_db='{1}', @publication = '{2}', @subscriber='{3}', @subscriber_db='{4}'
";

        /// <summary>
        /// Status values outside 1 to 6 give a null Status.
        /// </summary>
        private string SQLDistributionAgentStatus = @"use [distribution] 
declare @status int
declare @message nvarchar(255)
declare @time datetime
declare @duration int
exec sys.sp_MSrepl_distributionagentstatussummary @publisher='{0}', @publisher_db='{1}', @publication = '{2}', @subscriber='{3}', @subscriber_db='{4}', @distribution_status=@status output, @distribution_message=@message output, @distribution_time=@time output, @distribution_duration=@duration output
select 
	case @status
	when 1 then 'Start'
	when 2 then 'Succeed'
	when 3 then 'In progress'
	when 4 then 'Idle'
	when 5 then 'Retry'
	when 6 then 'Fail'
	end as [Status]
	, @time as [time]
	, @duration as [duration]
	, @message as [message]
";
        /// <summary>
        /// Returns a single row covering two agents of publication {2} in database {1} on publisher
        /// {0}. The snapshot agent fills the s_ columns and the log reader agent fills the l_
        /// columns. Both status codes are turned into text with the same 1-to-6 mapping as
        /// SQLDistributionAgentStatus, so a code outside that range gives null. Times, durations
        /// and comments are passed through as the procedure returns them.
        /// </summary>
        private string SQLAgentStatus = @"use [distribution] 
declare 
@s_status int, @s_time datetime, @s_comments nvarchar(255), @s_duration int, 
@l_status int, @l_time datetime, @l_comments nvarchar(255), @l_duration int
exec sys.sp_MSrepl_agentstatussummary @publisher='{0}', @publisher_db='{1}', @publication = '{2}', @snap_status=@s_status output, @snap_time=@s_time output, @snap_comments=@s_comments output, @snap_duration=@s_duration output, @log_status=@l_status output, @log_time=@l_time output, @log_comments=@l_comments output, @log_duration=@l_duration output
select 
	case @s_status
	when 1 then 'Start'
	when 2 then 'Succeed'
	when 3 then 'In progress'
	when 4 then 'Idle'
	when 5 then 'Retry'
	when 6 then 'Fail'
	end as [s_status]
	, @s_time as [s_time]
	, @s_comments as [s_comments]
	, @s_duration as [s_duration]
	, case @l_status
	when 1 then 'Start'
	when 2 then 'Succeed'
	when 3 then 'In progress'
	when 4 then 'Idle'
	when 5 then 'Retry'
	when 6 then 'Fail'
	end as [l_status]
	, @l_time as [l_time]
	, @l_comments as [l_comments]
	, @l_duration as [l_duration]";
        /// <summary>
        /// Takes the same three values as SQLStopSnapshotAgent and SQLAgentStatus. The snapshot run
        /// it starts can then be followed through the s_status, s_time and s_comments columns of
        /// SQLAgentStatus.
        /// </summary>
        private string SQLStartSnapshotAgent = @"use [distribution] 
exec sys.sp_MSstartsnapshot_agent @publisher='{0}', @publisher_db='{1}', @publication = '{2}'";

        /// <summary>
        /// Three batches create a profile named RI Profile for agent types 3, 1 and 2:
        /// distribution, snapshot and log reader. sp_MSupdate_agenttype_default makes each one the
        /// default for its type, so agents created afterwards use these parameters.
        /// </summary>
        private string SQL_set_ri_profile = @"declare @config_id int
exec sp_add_agent_profile @profile_id = @config_id OUTPUT, @profile_name = N'RI Profile', @agent_type = 3, @profile_type  = 1, @description = N''
exec sp_change_agent_parameter @profile_id = @config_id, @parameter_name = N'-BcpBatchSize', @parameter_value = N'2147473647'
exec sp_change_agent_parameter @profile_id = @config_id, @parameter_name = N'-CommitBatchSize', @parameter_value = N'100'
exec sp_change_agent_parameter @profile_id = @config_id, @parameter_name = N'-CommitBatchThreshold', @parameter_value = N'1000'
exec sp_change_agent_parameter @profile_id = @config_id, @parameter_name = N'-HistoryVerboseLevel', @parameter_value = N'1'
exec sp_change_agent_parameter @profile_id = @config_id, @parameter_name = N'-KeepAliveMessageInterval', @parameter_value = N'300'
exec sp_change_agent_parameter @profile_id = @config_id, @parameter_name = N'-LoginTimeout', @parameter_value = N'600'
exec sp_change_agent_parameter @profile_id = @config_id, @parameter_name = N'-MaxBcpThreads', @parameter_value = N'1'
exec sp_change_agent_parameter @profile_id = @config_id, @parameter_name = N'-MaxDeliveredTransactions', @parameter_value = N'0'
exec sp_change_agent_parameter @profile_id = @config_id, @parameter_name = N'-PollingInterval', @parameter_value = N'5'
exec sp_change_agent_parameter @profile_id = @config_id, @parameter_name = N'-QueryTimeout', @parameter_value = N'7200'
exec sp_change_agent_parameter @profile_id = @config_id, @parameter_name = N'-SkipErrors', @parameter_value = N''
exec sp_change_agent_parameter @profile_id = @config_id, @parameter_name = N'-TransactionsPerHistory', @parameter_value = N'100'
exec sp_MSupdate_agenttype_default @profile_id = @config_id
GO
declare @config_id int
exec sp_add_agent_profile @profile_id = @config_id OUTPUT, @profile_name = N'RI Profile', @agent_type = 1, @profile_type  = 1, @description = N''
exec sp_change_agent_parameter @profile_id = @config_id, @parameter_name = N'-BcpBatchSize', @parameter_value = N'100000'
exec sp_change_agent_parameter @profile_id = @config_id, @parameter_name = N'-HistoryVerboseLevel', @parameter_value = N'2'
exec sp_change_agent_parameter @profile_id = @config_id, @parameter_name = N'-LoginTimeout', @parameter_value = N'600'
exec sp_change_agent_parameter @profile_id = @config_id, @parameter_name = N'-QueryTimeout', @parameter_value = N'7200'
exec sp_MSupdate_agenttype_default @profile_id = @config_id
GO
declare @config_id int
exec sp_add_agent_profile @profile_id = @config_id OUTPUT, @profile_name = N'RI Profile', @agent_type = 2, @profile_type  = 1, @description = N''
exec sp_change_agent_parameter @profile_id = @config_id, @parameter_name = N'-HistoryVerboseLevel', @parameter_value = N'1'
exec sp_change_agent_parameter @profile_id = @config_id, @parameter_name = N'-LoginTimeout', @parameter_value = N'600'
exec sp_change_agent_parameter @profile_id = @config_id, @parameter_name = N'-LogScanThreshold', @parameter_value = N'500000'
exec sp_change_agent_parameter @profile_id = @config_id, @parameter_name = N'-PollingInterval', @parameter_value = N'5'
exec sp_change_agent_parameter @profile_id = @config_id, @parameter_name = N'-QueryTimeout', @parameter_value = N'7200'
exec sp_change_agent_parameter @profile_id = @config_id, @parameter_name = N'-ReadBatchSize', @parameter_value = N'500'
exec sp_MSupdate_agenttype_default @profile_id = @config_id
GO
";

        /// <summary>
        /// CREATE PROC fails if sp_set_publication already exists.
        /// </summary>
        private string SQL_sp_set_publication = @"CREATE PROC [sp_set_publication]
AS
exec sp_update_publication '{0}', '{1}'";

        /// <summary>
        /// Blocks the calling job step until the started job stops running. Steps built from
        /// SQLCreateJobStep therefore run their jobs one after another instead of in parallel. The
        /// first poll comes after the 2-second start delay, then every 10 seconds, with no upper
        /// limit.
        /// </summary>
        private string SQL_sp_start_job_and_wait = @"CREATE PROCEDURE [dbo].[sp_start_job_and_wait]
@Job sysname
AS
BEGIN
    DECLARE @JobState int

    Execute msdb.dbo.sp_start_job @Job
    WaitFor Delay '00:00:02' -- Allow 2 seconds for job to start

    SET @JobState = 1

    WHILE @JobState <> 0
    BEGIN
    WaitFor Delay '00:00:10' -- Check every 10 seconds
    Execute dbo.sp_JobRunState @JobName = @Job, @RunState = @JobState out
    END
END";

        private string SQL_sp_JobRunState = @"CREATE PROCEDURE [dbo].[sp_JobRunState]
@JobName sysname = NULL,
@JobID UNIQUEIDENTIFIER = NULL,
@RunState int OUTPUT
AS
BEGIN

DECLARE @is_sysadmin INT
DECLARE @job_owner sysname
DECLARE @wrkJobID UNIQUEIDENTIFIER
DECLARE @wrkJobName sysname

SELECT @is_sysadmin = ISNULL(IS_SRVROLEMEMBER(N'sysadmin'), 0)
SELECT @job_owner = SUSER_SNAME()

IF (@JobName = N'')
SELECT @JobName = NULL

IF @JobName IS NULL
IF @JobID IS NULL
return (-1) -- Need a job parameter

IF @JobName IS NULL
SELECT
@JobName = [name]
FROM
msdb.dbo.sysjobs_view
WHERE
job_id = @JobID
ELSE
IF @JobID IS NULL
SELECT
@JobID = job_ID
FROM
msdb.dbo.sysjobs_view
WHERE
[name] = @JobName
ELSE
BEGIN
SELECT
@wrkJobID = job_id,
@wrkJobName = [name]
FROM
msdb.dbo.sysjobs_view
WHERE
job_id = @JobID

IF IsNull(@wrkJobName,'') <> @JobName
return (-2) -- @JobID does not match @JobName
END

IF @JobID IS NULL OR @JobName IS NULL
return (-3) -- No job by that name/id on file

CREATE TABLE #xp_results (
job_id UNIQUEIDENTIFIER NOT NULL,
last_run_date int NOT NULL,
last_run_time int NOT NULL,
next_run_date int NOT NULL,
next_run_time int NOT NULL,
next_run_schedule_id int NOT NULL,
requested_to_run int NOT NULL,
request_source int NOT NULL,
request_source_id sysname NULL,
running int NOT NULL, -- Boolean 1 Yes 0 No
current_step int NOT NULL,
current_retry_attempt int NOT NULL,
job_state int NOT NULL
)

INSERT INTO #xp_results
EXECUTE master.dbo.xp_sqlagent_enum_jobs @is_sysadmin, @job_owner, @JobID

SELECT
@RunState = running
FROM
#xp_results
WHERE
job_id = @JobID

DROP TABLE #xp_results
END";

        /// <summary>
        /// {0} is the publisher database and is also part of the publication name RERI {0}. {1} is
        /// the subscriber server, {2} the subscriber database, {3} the start date as a yyyymmdd
        /// integer, and {4} the sync type.
        /// </summary>
        private string SQLConfigureSubscription = "use [{0}]\r\nexec sp_addsubscription @publication = N'RERI {0}', @subscriber = N'{1}', @destination_db = N'{2}', @subscription_type = N'Push', @sync_type = N'{4}', @article = N'all', @update_mode = N'read only', @subscriber_type = 0\r\nexec sp_addpushsubscription_agent @publication = N'RERI {0}', @subscriber = N'{1}', @subscriber_db = N'{2}', @job_login = null, @job_password = null, @subscriber_security_mode = 1, @frequency_type = 4, @frequency_interval = 1, @frequency_relative_interval = 1, @frequency_recurrence_factor = 1, @frequency_subday = 8, @frequency_subday_interval = 1, @active_start_time_of_day = 190000, @active_end_time_of_day = 10500, @active_start_date = {3}, @active_end_date = 99991231, @enabled_for_syncmgr = N'False', @dts_package_location = N'Distributor'\r\nGO";

        /// <summary>
        /// Turns on the publish option for database {0}. A transactional publication can only be
        /// created there after this option is set, and SQLConfigureSubscription expects a
        /// publication named RERI {0} in that same database.
        /// </summary>
        private string SQLConfigurePublisherRE = "use [{0}]\r\nexec sp_replicationdboption @dbname = N'{0}', @optname = N'publish', @value = N'true'\r\nGO";

        private string SQLDropDistributorRE = "use [master]\r\nexec sp_dropdistributor @no_checks = 1, @ignore_distributor = 1\r\nGO";

        /// <summary>
        /// The password must match the one given to sp_adddistributor on the distributor ({5} in
        /// SQLConfigureDistributorRI).
        /// </summary>
        private string SQLConfigureDistributorRE = "use master\r\nexec sp_adddistributor @distributor = N'{0}', @password = N'{1}'\r\nGO";

        /// <summary>
        /// The distributor is dropped only when a distribution database exists, so a first install
        /// does not fail here.
        /// </summary>
        private string SQLDropDistributorRI = "use [master]\r\nif exists(select * from sys.databases where name = 'distribution')\r\nbegin\r\n\texec sp_dropdistributor @no_checks = 1\r\nend\r\nGO";

        /// <summary>
        /// The order matters. sp_adddistpublisher needs both the distributor and the distribution
        /// database to exist already.
        /// </summary>
        private string SQLConfigureDistributorRI = @"use master
exec sp_adddistributor @distributor = N'{0}', @password = N'{5}'
GO
exec sp_adddistributiondb @database = N'distribution', @data_folder = N'{1}', @log_folder = N'{2}', @log_file_size = 2, @min_distretention = 0, @max_distretention = 72, @history_retention = 48, @security_mode = 1
GO

use [distribution] 
if (not exists (select * from sysobjects where name = 'UIProperties' and type = 'U ')) 
	create table UIProperties(id int) 
if (exists (select * from ::fn_listextendedproperty('SnapshotFolder', 'user', 'dbo', 'table', 'UIProperties', null, null))) 
	EXEC sp_updateextendedproperty N'SnapshotFolder', N'{3}', 'user', dbo, 'table', 'UIProperties' 
else 
	EXEC sp_addextendedproperty N'SnapshotFolder', N'{3}', 'user', dbo, 'table', 'UIProperties'
GO

exec sp_adddistpublisher @publisher = N'{4}', @distribution_db = N'distribution', @security_mode = 1, @password = N'{5}', @working_directory = N'{3}', @trusted = N'false', @thirdparty_flag = 0, @publisher_type = N'MSSQLSERVER'
GO
";

        /// <summary>
        /// Pooling is off so that a closed connection does not stay open on the server. An open
        /// pooled connection would block a later DROP DATABASE of that catalog.
        /// </summary>
        internal string SQLConnectionString = @"Data Source={0};Integrated Security=SSPI;Initial Catalog={1};Connection Timeout={2};pooling=false";

        /// <summary>
        /// A missing data or log registry value falls back to the instance default path. The backup
        /// folder can come back null.
        /// </summary>
        private string SQLDefaultLocations = @"declare @SmoDefaultFile nvarchar(512)
exec master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE', N'Software\Microsoft\MSSQLServer\MSSQLServer', N'DefaultData', @SmoDefaultFile OUTPUT
declare @SmoDefaultLog nvarchar(512)
exec master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE', N'Software\Microsoft\MSSQLServer\MSSQLServer', N'DefaultLog', @SmoDefaultLog OUTPUT
declare @SmoDefaultBackup nvarchar(512)
exec master.dbo.xp_instance_regread N'HKEY_LOCAL_MACHINE', N'Software\Microsoft\MSSQLServer\MSSQLServer', N'BackupDirectory', @SmoDefaultBackup OUTPUT
select isnull(@SmoDefaultFile, cast(SERVERPROPERTY('InstanceDefaultDataPath') as varchar(max))) as MdfDefaultLocation, isnull(@SmoDefaultLog, cast(SERVERPROPERTY('InstanceDefaultLogPath') as varchar(max))) as LogDefaultLocation, @SmoDefaultBackup as LogDefaultBackup";

        /// <summary>
        /// ALTER SERVER ROLE ... ADD MEMBER needs SQL Server 2012 or later.
        /// </summary>
        private string SQLSysAdmin = "ALTER SERVER ROLE [sysadmin] ADD MEMBER [NT AUTHORITY\\SYSTEM]";

        /// <summary>
        /// An existing database with this name is dropped first, so every existing object in it is
        /// lost. The drop fails while other connections use it.
        /// </summary>
        private string SQLCreateDatabase = @"
if exists (select * from sys.databases where [name] = '{0}')
	drop database [{0}]
GO
CREATE DATABASE [{0}] ON  PRIMARY 
( NAME = N'{0}', FILENAME = N'{1}\{0}.mdf' , SIZE = 5120KB , FILEGROWTH = 1024KB )
 LOG ON 
( NAME = N'{0}_log', FILENAME = N'{2}\{0}_log.ldf' , SIZE = 1024KB , FILEGROWTH = 10%)
 {3}
GO
ALTER DATABASE [{0}] SET COMPATIBILITY_LEVEL = 100
GO
ALTER DATABASE [{0}] SET ANSI_NULL_DEFAULT OFF 
GO
ALTER DATABASE [{0}] SET ANSI_NULLS OFF 
GO
ALTER DATABASE [{0}] SET ANSI_PADDING OFF 
GO
ALTER DATABASE [{0}] SET ANSI_WARNINGS OFF 
GO
ALTER DATABASE [{0}] SET ARITHABORT OFF 
GO
ALTER DATABASE [{0}] SET AUTO_CLOSE OFF 
GO
ALTER DATABASE [{0}] SET AUTO_CREATE_STATISTICS ON 
GO
ALTER DATABASE [{0}] SET AUTO_SHRINK OFF 
GO
ALTER DATABASE [{0}] SET AUTO_UPDATE_STATISTICS ON 
GO
ALTER DATABASE [{0}] SET CURSOR_CLOSE_ON_COMMIT OFF 
GO
ALTER DATABASE [{0}] SET CURSOR_DEFAULT  GLOBAL 
GO
ALTER DATABASE [{0}] SET CONCAT_NULL_YIELDS_NULL OFF 
GO
ALTER DATABASE [{0}] SET NUMERIC_ROUNDABORT OFF 
GO
ALTER DATABASE [{0}] SET QUOTED_IDENTIFIER OFF 
GO
ALTER DATABASE [{0}] SET RECURSIVE_TRIGGERS OFF 
GO
ALTER DATABASE [{0}] SET  DISABLE_BROKER 
GO
ALTER DATABASE [{0}] SET AUTO_UPDATE_STATISTICS_ASYNC OFF 
GO
ALTER DATABASE [{0}] SET DATE_CORRELATION_OPTIMIZATION OFF 
GO
ALTER DATABASE [{0}] SET PARAMETERIZATION SIMPLE 
GO
ALTER DATABASE [{0}] SET  READ_WRITE 
GO
ALTER DATABASE [{0}] SET RECOVERY SIMPLE 
GO
ALTER DATABASE [{0}] SET  MULTI_USER 
GO
ALTER DATABASE [{0}] SET PAGE_VERIFY CHECKSUM  
GO
USE [{0}]
GO
IF NOT EXISTS (SELECT name FROM sys.filegroups WHERE is_default=1 AND name = N'PRIMARY') ALTER DATABASE [{0}] MODIFY FILEGROUP [PRIMARY] DEFAULT
GO
";

        #region constructor, variables

        private string lastNodeText = "";
        /// <summary>
        /// A Windows Forms timer raises Tick on the UI thread, so its handler can touch the tree
        /// and other controls directly. It stays idle until an interval and handler are set and it
        /// is started.
        /// </summary>
        private System.Windows.Forms.Timer tree_timer = new System.Windows.Forms.Timer();

        /// <summary>
        /// Controls are created first, then each handler delegate, and the replication form last.
        /// That way the controls and delegates already exist when FormReplicationSetup receives its
        /// reference to this form.
        /// </summary>
        public FormSetup()
        {
            // This must come before anything that touches a control, because the designer controls
            // do not exist until it runs and would otherwise be null.
            InitializeComponent();

            // Each delegate is created once and stored in its field, so later calls reuse the same
            // instance for a handler instead of building a new delegate every time.
            StartInstallDelegate = new StartInstall(OnStartInstall);
            EndInstallDelegate = new EndInstall(OnEndInstall);
            InstallExceptionDelegate = new InstallException(OnInstallException);
            GetSelectedTreeNodeDelegate = new GetSelectedTreeNode(OnGetSelectedTreeNode);
            SetSelectedTreeNodeDelegate = new SetSelectedTreeNode(OnSetSelectedTreeNode);
            SetOutputDelegate = new SetOutput(OnSetOutput);
            StartSyncREDelegate = new StartSyncRE(OnStartSyncRE);
            StartSyncRIDelegate = new StartSyncRI(OnStartSyncRI);
            EndSyncDelegate = new EndSync(OnEndSync);
            BeginOutputDelegate = new BeginOutput(OnBeginOutput);
            EndOutputDelegate = new EndOutput(OnEndOutput);
            SqlErrorDelegate = new SqlErrorEdit(OnSqlError);
            StartIndexThreadDelegate = new StartIndexThread(OnStartIndexThread);
            EndIndexThreadDelegate = new EndIndexThread(OnEndIndexThread);
            StartBuildIndexDelegate = new StartBuildIndex(OnStartBuildIndex);
            EndBuildIndexDelegate = new EndBuildIndex(OnEndBuildIndex);
            StartTraceDelegate = new StartTrace(OnStartTrace);
            EndTraceDelegate = new EndTrace(OnEndTrace);
            SetNodeDelegate = new SetNode(OnSetNode);

            // Created last, with this form passed in. Through that reference, FormReplicationSetup
            // can reach the internal and public members of this form, such as SQLConnectionString,
            // SQLConnectionTimeout, m_company_collection and m_replication_articles_init.
            formReplication = new FormReplicationSetup(this);
        }

        /// <summary>
        /// These three start as empty strings rather than null, so comparisons and concatenation
        /// with them work before any value is assigned.
        /// </summary>
        private string current_error_file = "";
        private string output_save = "";
        private string prev_selected_node = "";

        /// <summary>
        /// A second UI-thread timer, separate from tree_timer, so each can have its own interval
        /// and Tick handler without one stopping the other.
        /// </summary>
        private System.Windows.Forms.Timer timer_common = new System.Windows.Forms.Timer();

        /// <summary>
        /// Built together with this form, so the same FormFotoSetup instance, and any state it
        /// keeps, lasts as long as this form does.
        /// </summary>
        FormFotoSetup formFoto = new FormFotoSetup();
        /// <summary>
        /// It is internal so the replication form can share the same list. A StringCollection keeps
        /// insertion order, accepts duplicates and null, and matches strings in Contains with
        /// case-sensitive ordinal comparison.
        /// </summary>
        internal StringCollection m_company_collection = new StringCollection();
        private string CubeVersion = "";
        private string my_publication = "";

        /// <summary>
        /// Both start empty. Folder templates such as SQLCreateDatabase ({1} data, {2} log) or
        /// SQLConfigureDistributorRI ({1} data, {2} log) given an empty folder produce a path like
        /// \name.mdf, which points at the drive root.
        /// </summary>
        private string m_ri_data_location = "";
        private string m_ri_log_location = "";

        /// <summary>
        /// Created with this form and kept for its lifetime, like formFoto.
        /// </summary>
        FormIndexes formIndexes = new FormIndexes();
        /// <summary>
        /// Collection&lt;T&gt; keeps insertion order and allows duplicate entries, so adding the
        /// same index parameters twice leaves two items.
        /// </summary>
        Collection<FormSetup.IndexPara> indexes_collection = new Collection<FormSetup.IndexPara>();

        /// <summary>
        /// Each array holds one AutoResetEvent that starts unsignaled. A Set releases exactly one
        /// wait and then resets, so every wait needs its own Set.
        /// </summary>
        System.Threading.WaitHandle[] waitHandles = new System.Threading.WaitHandle[] 
        { 
          new System.Threading.AutoResetEvent(false) 
        }; 

        /// <summary>
        /// This is kept apart from waitHandles, so a Set meant for index work cannot release a wait
        /// on the other handle, and the reverse cannot happen either. It follows the same
        /// one-Set-per-wait rule.
        /// </summary>
        System.Threading.WaitHandle[] waitIndexHandles = new System.Threading.WaitHandle[] 
        { 
          new System.Threading.AutoResetEvent(false) 
        }; 

        /// <summary>
        /// Created empty with the form. StringCollection allows duplicates, so adding the same
        /// publication or article name twice leaves two entries, and Contains is case-sensitive.
        /// </summary>
        System.Collections.Specialized.StringCollection publications_collection = new StringCollection();
        System.Collections.Specialized.StringCollection articles_collection = new StringCollection();
        /// <summary>
        /// Public and true by default, so any class holding a reference to this form, including
        /// FormReplicationSetup, can change it.
        /// </summary>
        public bool m_replication_articles_init = true;

#endregion

    }
}
