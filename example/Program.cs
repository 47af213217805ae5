using System;
using System.Data;
using BELMEVEL.Analytics.BusinessObjects;

namespace BELMEVEL.Analytics.Example
{
    /// <summary>
    /// Uses the MasterDb library: adds a company and a user to the master database, then prints
    /// every company and every user. Arguments: server login password database.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: BELMEVEL.Analytics.Example.exe <server> <login> <password> <database>");
                return 1;
            }
            MasterDb master = new MasterDb(args[0], false, args[1], args[2], args[3], false);
            string code = DateTime.Now.ToString("HHmmss");

            // Id 0 adds a new row; the saved row comes back.
            Print("Added company", master.Company.Update(0, "C" + code, "Example company " + code, args[0], false, args[1], args[2], "Example", true, false, "1.0"));
            Print("Added user", master.User.Update(0, "U" + code, false, false, false, true, true, true, true, true, true, 0, 0, ""));
            Print("Company.SelectAll", master.Company.SelectAll());
            Print("User.SelectAll", master.User.SelectAll());
            return 0;
        }

        private static void Print(string title, DataSet result)
        {
            Console.WriteLine(title + ":");
            foreach (DataTable table in result.Tables)
            {
                foreach (DataRow row in table.Rows)
                {
                    string line = "  " + table.TableName + ":";
                    foreach (DataColumn column in table.Columns) { line += " " + column.ColumnName + "=" + row[column]; }
                    Console.WriteLine(line);
                }
            }
        }
    }
}
