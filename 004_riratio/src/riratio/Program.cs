/*
 * Reads the rows of a company-specific table over OLE DB and writes each row's order quantity,
 * splitting a group's quantity across its rows in proportion to their allocated quantities. Main
 * takes the server, database and company, plus an optional batch size, and starts Verdeel only
 * when the first three are given. Verdeel runs the company's preparation procedure and counts the
 * rows for progress. It then streams the rows in entry order, handing each group to FlushRatio,
 * which uses CalculateDistribution. FlushCmds merges the results into range updates, buffers them
 * in shared static state, and sends them as one batch when the buffer fills and at the end.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Data.OleDb;
using System.Data;

#endregion


namespace riratio
{
    class Program
    {
        /// <summary>
        /// Bracketed table name built from the escaped company name; Verdeel sets it before any
        /// update statement is built.
        /// </summary>
        public static string purchase_vv_table;
        public static string server_name = "";
        public static string db_name = "";
        public static string company_name = "";
        public static string connection_string = "";

        /// <summary>
        /// The {0} placeholder takes the escaped company name. The count only feeds the progress
        /// percentage.
        /// </summary>
        public static string SQLQueryCount = 
"\r\n" +
"select\r\n" +
"    count(*)\r\n" +
"from\r\n" +
"    [pln${0}$Purchase vv]\r\n" +
"where\r\n" +
"	[Total Allocated Quantity] > 0\r\n";

        /// <summary>
        /// Ordering by entry number keeps a group's rows together only when they are adjacent by
        /// entry. A group that reappears after another one is collected into a separate list and
        /// distributed separately.
        /// </summary>
        public static string SQLQueryPurchases =
"\r\n" +
"select\r\n" +
"    [Entry No_]\r\n" +
"    ,[Group No_]\r\n" +
"	--,[Document No_]\r\n" +
"	--,[Order Date]\r\n" +
"	--,[Item No_]\r\n" +
"	--,[Variant Code]\r\n" +
"	,cast(isnull([PO_Quantity_distribution], 0) as int) as [PO_Quantity_distribution]\r\n" +
"	--,[Distribution Location Code]\r\n" +
"	--,[To Location Code]\r\n" +
"	,[Total Allocated Quantity]\r\n" +
"	,cast(isnull([Allocated Quantity], 0) as int) as [Allocated Quantity]\r\n" +
"	\r\n" +
"from\r\n" +
"	[pln${0}$Purchase vv]\r\n" +
"where\r\n" +
"	[Total Allocated Quantity] > 0\r\n" +
"order by\r\n" +
"    [Entry No_]\r\n" +
"\r\n" +
"    /*[Document No_]\r\n" +
"	, [Order Date]\r\n" +
"	, [Item No_]\r\n" +
"	, [Variant Code]\r\n" +
"	, [Distribution Location Code]\r\n" +
"	, [To Location Code]*/\r\n";

        /// <summary>
        /// One row of a group: its entry and group numbers, the group quantity read from
        /// PO_Quantity_distribution, its allocated quantity used as the weight, and the computed
        /// order quantity, which stays zero until FlushRatio sets it.
        /// </summary>
        private class vvrecord
        {
            public long entry_no;             
            public long group_no;             
            public int distr_order_qty;       
            public int ratio_qty;
            public int order_qty;

            public vvrecord(long entry_no,
                long group_no,
                int distr_order_qty,
                int ratio_qty)
            {
                this.entry_no = entry_no;
                this.group_no = group_no;
                this.distr_order_qty = distr_order_qty;
                this.ratio_qty = ratio_qty;
                this.order_qty = 0;
            }

            /// <summary>
            /// Runs a single update for this row at once, without the batching that FlushCmds uses.
            /// </summary>
            public void Update(ref OleDbConnection connection)
            {
                OleDbCommand command = connection.CreateCommand();
                command.CommandText = string.Format(
"\r\n" +
"update\r\n" +
"    {0}\r\n" +
"set\r\n" +
"    [Order Quantity] = {1}\r\n" +
"where\r\n" +
"    [Entry No_] = {2}\r\n",
                        Program.purchase_vv_table, this.order_qty, this.entry_no);
                command.ExecuteNonQuery();
            }

            /// <summary>
            /// Builds the same single-row statement as text without running it.
            /// </summary>
            public string GetUpdateCmd()
            {
                return string.Format(
"update {0} set [Order Quantity] = {1} where [Entry No_] = {2}",
                    Program.purchase_vv_table, this.order_qty, this.entry_no);
            }
        }

        /// <summary>
        /// Number of buffered statements that triggers a batch; the fourth argument can override
        /// it.
        /// </summary>
        public static int max_commands = 10000;
        private static int max = 0;
        private static int count = 0;
        private static DateTime startTime = DateTime.Now;
        private static List<string> cmds = new List<string>();
        /// <summary>
        /// prev_qty, begin_entry and prev_entry describe the run of consecutive entries with equal
        /// quantity that FlushCmds has not yet turned into a statement; -1 means no run is open.
        /// </summary>
        private static int prev_qty = -1;
        private static long begin_entry = -1;
        private static long prev_entry = -1;

        
		/// <summary>
		/// With fewer than three arguments nothing runs. A fourth argument that is not a number
		/// makes int.Parse throw before any connection is made.
		/// </summary>
		static void Main( string[] args )
        {
            if (args.Length > 0)
                server_name = args[0];
            if (args.Length > 1)
                db_name = args[1];
            if (args.Length > 2)
                company_name = args[2];
            if (args.Length > 3)
                max_commands = int.Parse(args[3]);
            if (args.Length > 2)
                Verdeel();
        }

        /// <summary>
        /// Only the Hours component is shown, so a run of 25 hours prints as 01.
        /// </summary>
        private static string ElapsedTime()
        {
            TimeSpan ts = DateTime.Now - startTime;
            return ts.Hours.ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00");
        }

        /// <summary>
        /// Any failure to write the event entry is printed and otherwise ignored, so logging never
        /// ends the run.
        /// </summary>
        private static void LogEvent(string message)
        {
            try
            {
                EventLog.WriteEntry("riratio", message, EventLogEntryType.Information);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }

        /// <summary>
        /// Doubling a closing bracket keeps the name inside a bracketed SQL identifier; null
        /// becomes an empty name.
        /// </summary>
        private static string EscapeName(string name)
        {
            return name == null ? "" : name.Replace("]", "]]");
        }

        private static void Verdeel()
        {
            OleDbConnection connection = null;
            try
            {
                // Windows authentication is used, so the string holds no credentials.
                connection_string =
                    string.Format(
                        "Provider=SQLNCLI11;Data Source={0};Integrated Security=SSPI;Initial Catalog={1}",
                        Program.server_name, Program.db_name);
                connection = new OleDbConnection(connection_string);
                connection.Open();
                Console.WriteLine("Preparing...");

                string escaped_company = EscapeName(company_name);
                purchase_vv_table = string.Format("[pln${0}$Purchase vv]", escaped_company);

                // The clock restarts after the connection opens, so the reported times cover only
                // the processing.
                startTime = DateTime.Now;

                // create and execute initialization stored procedure
                OleDbCommand command = connection.CreateCommand();
                // With the default text command type, a batch made up of just a procedure name
                // runs that procedure.
                command.CommandText = string.Format("[{0}$sp_pln_purchase_vv]", escaped_company);
                command.CommandTimeout = 0; // no time out
                command.ExecuteNonQuery();

                // get count
                command.CommandText = string.Format(SQLQueryCount, escaped_company);

                command.CommandTimeout = 0; // no time out
                OleDbDataReader reader = command.ExecuteReader();
                if (reader.Read())
                {
                    // count(*) comes back as an int, which this cast unboxes.
                    max = (int)reader[0];
                }
                reader.Close();

                command.CommandText = string.Format(SQLQueryPurchases, escaped_company);

                reader = command.ExecuteReader();

                string et = ElapsedTime();
                Console.WriteLine(string.Format(
                    "{0}: Start --> {1} Items", et, max));
                LogEvent("RI riratio Start. (" + et + ") --> " + max.ToString() + " Items.");

                List<vvrecord> list = new List<vvrecord>();
                prev_qty = -1;
                begin_entry = -1;
                prev_entry = -1;
                long entry_no = -1;
                long group_no = -1;
                long prev_group_no = -1;
                while (reader.Read())
                {
                    // These casts unbox, so they hold only when the entry and group numbers arrive
                    // as 64-bit integers. The quantity columns are cast to int in the query, which
                    // matches the int casts below.
                    entry_no = (long)reader["Entry No_"];
                    group_no = (long)reader["Group No_"];
                    int ratio_qty = (int)reader["Allocated Quantity"];
                    int order_qty = (int)reader["PO_Quantity_distribution"];
                    // The collected list is distributed each time the group changes.
                    if (prev_group_no != group_no)
                    {
                        // On the first row the list is empty, so FlushRatio returns at once.
                        FlushRatio(ref list, ref connection);
                    }
                    list.Add(new vvrecord(entry_no, group_no, order_qty, ratio_qty));
                    count++;
                    prev_group_no = group_no;
                }
                // No following row triggers the last group. The null call after it then emits the
                // last open run and sends whatever is buffered.
                FlushRatio(ref list, ref connection);
                FlushCmds(ref connection, null);
                et = ElapsedTime();
                Console.WriteLine(string.Format("{0}: End ", et));
                LogEvent("RI riratio End. (" + et + ")");

                reader.Close();
                connection.Close();
            }
            catch (Exception e)
            {
                if (connection != null && connection.State == System.Data.ConnectionState.Open)
                    connection.Close();
                Console.WriteLine(e.Message);
            }
        }

        private static void FlushRatio(ref List<vvrecord> list, ref OleDbConnection connection )
        {
            if (list.Count == 0)
                return;
            try
            {
                CalculateDistribution cd = new CalculateDistribution();
                // A minimum of zero skips the per-slot minimum step in CalculateDistribution.
                cd.SetParameters(list.Count, 0);
                cd.InitTables();
                for (int i = 0; i < list.Count; i++)
                {
                    cd.SetRatio(i, list[i].ratio_qty);
                }
                // The first row's PO_Quantity_distribution serves as the total for the whole
                // group. Example: allocated quantities 1 and 2 with 10 to distribute give order
                // quantities 3 and 7.
                cd.TotToHandle = list[0].distr_order_qty;
                cd.CalculateQuantities();
                for (int i = 0; i < list.Count; i++)
                {
                    list[i].order_qty = (int)cd.GetResult(i);
                    FlushCmds(ref connection, list[i]);
                }
            }
            finally
            {
                // The list is cleared even after an error, which ends the run.
                list.Clear();
            }
        }

        private static void FlushCmds(ref OleDbConnection connection, vvrecord vvrec)
        {
            // A change of quantity, a gap in entry numbers, or the final null call, closes the current run of entries.
            if ((vvrec == null) || (prev_qty != vvrec.order_qty) || (vvrec.entry_no != prev_entry + 1))
            {
                // Example: entries 5, 6 and 7 at quantity 4, then entry 9 at 4, give "between 5
                // and 7" when 9 arrives, because 9 is not 8. Runs ignore group boundaries, so
                // neighbouring entries of different groups with equal quantities share one
                // statement.
                if (begin_entry != -1)
                {
                    string cmd;
                    if (prev_entry == begin_entry)
                    {
                        cmd = string.Format("update {0} set [Order Quantity] = {1} where [Entry No_] = {2}",
                            purchase_vv_table, prev_qty, begin_entry);
                    }
                    else
                    {
                        cmd = string.Format("update {0} set [Order Quantity] = {1} where [Entry No_] between {2} and {3}",
                                purchase_vv_table, prev_qty, begin_entry, prev_entry);
                    }
                    cmds.Add(cmd);
                }
                if (vvrec != null)
                {
                    begin_entry = vvrec.entry_no;
                    prev_qty = vvrec.order_qty;
                }
            } 
            
            if (vvrec != null)
            {
                prev_entry = vvrec.entry_no;
                // A batch is sent only once the buffer reaches max_commands. The run still open
                // stays pending, and a later call emits it.
                if (cmds.Count < max_commands)
                    return;
            }
            
            Console.Write(string.Format("{0}: Flushing ", ElapsedTime()));
            // Only the third argument is printed: rows read so far over the row count, so 2500 of
            // 10000 shows 25.0%.
            Console.Write("{2:F1}% ... ", count, max, (double)count * 100.0 / (double)max);
            try
            {
                string concat_cmds = "";
                foreach (string c in cmds)
                {
                    concat_cmds += (c + "\r\n");
                }
                OleDbCommand command = connection.CreateCommand();
                command.CommandTimeout = 0; // no time out
                // All buffered statements go as one batch split by line breaks; a failed batch
                // ends the run, which Verdeel reports.
                command.CommandText = concat_cmds;
                command.ExecuteNonQuery();
                Console.WriteLine("Done.");
            }
            finally
            {
                // Clearing in finally empties the buffer even when the batch fails.
                cmds.Clear();
            }
        }
	}
}
