/*
 * Checks whether a table has a row whose one, two or three integer columns equal the given values,
 * through an OleDb connection the caller supplies. Each overload builds a SELECT from the table
 * and column names, binds the values as positional parameters, reads the matching rows and
 * compares each converted column value. Any exception is logged and the method returns false, so
 * false covers both "no such row" and "query failed". The connection is neither opened nor closed
 * here; a closed connection makes ExecuteReader throw, which ends in false.
 */
using System;
using System.Data.OleDb;
using System.Data.Common;
using EventLoggerAndDebug;


namespace DBManagement
{
	public class UtilityCommonMethods
	{
		public static bool CheckIfARecordIsJustPresent(string tablename, string NomeColonna, int valCercato, OleDbConnection oc)
		{
			bool res = false;


			// OleDb binds "?" markers by position and ignores parameter names such as "@p1", so
			// the order of the AddWithValue calls must match the order of the markers in the WHERE
			// clause.
			string querystring = "SELECT " + tablename + ".[" + NomeColonna + "] FROM " + tablename +
			" WHERE " + NomeColonna + "=?";

			try
			{
				OleDbCommand SC0L = new OleDbCommand(querystring, oc);
				SC0L.Parameters.AddWithValue("@p1", valCercato);
				OleDbDataReader DataReader = SC0L.ExecuteReader();
				if (DataReader.HasRows)
				{
					// Unlike the other overloads there is no break, so every returned row is read;
					// the result is the same because res only ever goes from false to true.
					while (DataReader.Read())
					{
						// The value is read by column name and converted to int; with valCercato 5
						// and a row holding 5, res becomes true.
						if (Convert.ToInt32(DataReader[NomeColonna.ToString()]) == valCercato)
						{
							res = true;

						}

					}
				}

				if (DataReader != null)
				{
					DataReader.Close();
				}
			}catch(Exception e)
			{
				// Errors such as an unknown table or column, or a value that cannot convert to
				// int, land here; res keeps its last value.
				Logger.Log(e);
			}

			return res;
		}

		public static bool CheckIfARecordIsJustPresent(string tablename, string NomeColonna1, string NomeColonna2, int valCercato1, int valCercato2, OleDbConnection oc)
		{
			bool res = false;


			// Both columns must match in the same row: with values 2 and 7, a row (2, 7) returns
			// true, while rows (2, 3) and (4, 7) do not.
			string querystring = "SELECT " + tablename + ".[" + NomeColonna1 + "], " + tablename + ".[" + NomeColonna2 + "]  FROM " + tablename +
			" WHERE " + NomeColonna1 + "=? AND " + NomeColonna2 + "=?";
			try { 
			OleDbCommand SC0L = new OleDbCommand(querystring, oc);
			SC0L.Parameters.AddWithValue("@p1", valCercato1);
			SC0L.Parameters.AddWithValue("@p2", valCercato2);
			OleDbDataReader DataReader = SC0L.ExecuteReader();
			if (DataReader.HasRows)
			{
				while (DataReader.Read())
				{
					int val1 = Convert.ToInt32(DataReader[NomeColonna1.ToString()]);
					int val2 = Convert.ToInt32(DataReader[NomeColonna2.ToString()]);

					if (val1 == valCercato1 && val2 == valCercato2)
					{
						res = true;
						// The first full match is enough, so reading stops there.
						break;
					}

				}
			}
			if (DataReader != null)
			{
				DataReader.Close();
			}

				}
			catch (Exception e)
			{
				Logger.Log(e);
			}
			return res;
		}

		public static bool CheckIfARecordIsJustPresent(string tablename, string NomeColonna1, string NomeColonna2, string NomeColonna3, int valCercato1, int valCercato2, int valCercato3, OleDbConnection oc)
		{
			bool res = false;


			string querystring = "SELECT " + tablename + ".[" + NomeColonna1 + "], " + tablename + ".[" + NomeColonna2 + "], " + tablename + ".[" + NomeColonna3 + "]  FROM " + tablename +
			" WHERE " + NomeColonna1 + "=? AND " + NomeColonna2 + "=? AND " + NomeColonna3 + "=?";
			try
			{
				OleDbCommand SC0L = new OleDbCommand(querystring, oc);
				SC0L.Parameters.AddWithValue("@p1", valCercato1);
				SC0L.Parameters.AddWithValue("@p2", valCercato2);
				SC0L.Parameters.AddWithValue("@p3", valCercato3);
				OleDbDataReader DataReader = SC0L.ExecuteReader();
				if (DataReader.HasRows)
				{
					while (DataReader.Read())
					{
						int val1 = Convert.ToInt32(DataReader[NomeColonna1.ToString()]);
						int val2 = Convert.ToInt32(DataReader[NomeColonna2.ToString()]);
						int val3 = Convert.ToInt32(DataReader[NomeColonna3.ToString()]);
						// All three columns must equal their values in one row; a row matching
						// only two of them is skipped.
						if (val1 == valCercato1 && val2 == valCercato2 && val3 == valCercato3)
						{
							res = true;
							break;
						}

					}
				}
				if (DataReader != null)
				{
					DataReader.Close();
				}

			}
			catch (Exception e)
			{
				Logger.Log(e);
			}
			return res;
		}
	}
}
