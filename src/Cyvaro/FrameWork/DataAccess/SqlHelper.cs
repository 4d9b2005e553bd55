using System;
using System.Data;
using System.Data.SqlClient;

namespace Cyvaro.FrameWork.DataAccess
{
	/// <summary>
	/// Runs commands against SQL Server on a connection opened for each call.
	/// </summary>
	public sealed class SqlHelper
	{
		private SqlHelper()
		{}

		/// <summary>
		/// Runs the command with its parameters and returns the rows affected; output parameters
		/// hold their values afterwards.
		/// </summary>
		public static int ExecuteNonQuery(string connectionString, CommandType commandType, string commandText, params SqlParameter[] commandParameters)
		{
			using (SqlConnection cn = new SqlConnection(connectionString))
			{
				cn.Open();
				using (SqlCommand cmd = new SqlCommand(commandText, cn))
				{
					cmd.CommandType = commandType;
					if (commandParameters != null)
					{
						foreach (SqlParameter p in commandParameters)
						{
							// An input parameter left null goes to the server as DBNull.
							if (p.Direction == ParameterDirection.Input && p.Value == null)
								p.Value = DBNull.Value;
							cmd.Parameters.Add(p);
						}
					}
					return cmd.ExecuteNonQuery();
				}
			}
		}
	}
}
