/*
 * Calls a stored procedure once for customer ID 2, reads its two money output parameters and its
 * integer return value, and prints them as text. Database nulls print as "NULL". The connection
 * string is the first command-line argument if one is given.
 */
using System;
using System.Data.SqlClient;
namespace ProceduraSkładowana
{
    class Program
    {
        static void Main(string[] args)
        {
            // These start empty so the final line still prints, with blank values, after an error
            // message if the call throws.
            string OperacjeZaksiegowane = "";
            string OperacjeNiezaksiegowane = "";
            string ZwroconaWartosc = "";
            try
            {
                string conString = args.Length > 0 ? args[0] : @"Server=dbhost.example\MOJABAZA_PRG1;Database=MojeFinanse;Trusted_Connection=True;";
                using SqlConnection con = new SqlConnection(conString);
                con.Open();
                SqlCommand sqlComm = new SqlCommand("SzczegółyKlientów.mf_SaldoKlienta", con);
                sqlComm.CommandType = System.Data.CommandType.StoredProcedure;
                // Parameters are later read by position, so this add order (return value, ID, two
                // outputs) must match the indexes used below.
                sqlComm.Parameters.Add("ReturnValue", System.Data.SqlDbType.Int);
                sqlComm.Parameters[0].Direction = System.Data.ParameterDirection.ReturnValue;

                sqlComm.Parameters.Add("@IDKlienta", System.Data.SqlDbType.Int);
                sqlComm.Parameters[1].Direction = System.Data.ParameterDirection.Input;
                sqlComm.Parameters[1].Value = 2;

                sqlComm.Parameters.Add("@OperacjeZaksięgowane", System.Data.SqlDbType.Money);
                sqlComm.Parameters[2].Direction = System.Data.ParameterDirection.Output;

                sqlComm.Parameters.Add("@OperacjeNiezaksięgowane", System.Data.SqlDbType.Money);
                sqlComm.Parameters[3].Direction = System.Data.ParameterDirection.Output;

                sqlComm.ExecuteNonQuery();
                
                // DBNull is checked before ToString so a null from the procedure prints as NULL
                // rather than an empty string.
                OperacjeZaksiegowane = (sqlComm.Parameters[2].Value == System.DBNull.Value) ? "NULL" : sqlComm.Parameters[2].Value.ToString();
                OperacjeNiezaksiegowane = (sqlComm.Parameters[3].Value == System.DBNull.Value) ? "NULL" : sqlComm.Parameters[3].Value.ToString();

                ZwroconaWartosc = (sqlComm.Parameters[0].Value == System.DBNull.Value) ? "NULL" : sqlComm.Parameters[0].Value.ToString();

                con.Close();

            }
            catch (Exception e)
            {
                Console.WriteLine("Problem z uruchomieniem kodu TSQL" + e.Message);
            }

            Console.WriteLine("Zwrócowe dane: Operacje zaksięgowane: " + OperacjeZaksiegowane +
                " Operacje niezaksięgowane: " + OperacjeNiezaksiegowane +
                " Zwrócona wartość: " + ZwroconaWartosc);
            Console.WriteLine("Naciśnij Enter...");
            // Waits for Enter so the console output stays visible.
            Console.ReadLine();
        }
    }
}
