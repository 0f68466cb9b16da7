/*
 * Moves form 3921 records between in-memory I_3921 objects and the SQL Server table
 * [Forms2022].[3921]. Every operation passes the items as one table-valued parameter @rows of type
 * Forms2022.3921_tbl. SetConnection must run first; each public operation then keeps only the
 * I_3921 items, builds its statement from the table type's column list, copies the items into a
 * DataTable and runs the statement on the shared connection and transaction. The column list is
 * read from the database once and cached in a static field, so the SQL text, the parameter table
 * and the read-back mapping all use the same columns. Select writes fetched values back into the
 * caller's objects, matched by Id through an instance dictionary; Insert, Update and Delete only
 * report success or the caught exception.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using FireFormInterfaces;
using FireFormInterfaces.Forms2022;
namespace RalriTo.Forms2022 
{
	/// <summary>
	/// Its attributes register it as the data operations for form type 3921 of year 2022. An
	/// instance holds a connection, an optional transaction and the Id map for the current call, so
	/// calls on the same instance share that state.
	/// </summary>
	[FormType("3921"), FormYear(2022)][DataOperations]
	public class _3921_DatabaseOperations : IDatabaseOperations
	{
		/// <summary>
		/// Maps each item's Id to the item itself for the current call. ExecuteData uses it to find
		/// which caller object a returned row belongs to.
		/// </summary>
		private Dictionary<Int64, I_3921> _IdDataObjectDict = new Dictionary<Int64, I_3921>(); 
		private Dictionary<Guid, I_3921> _ObjectIdDataObjectDict = new Dictionary<Guid, I_3921>(); 
		private SqlConnection _connection;
		private SqlTransaction _transaction;
		private Func<string, string> _encrypt;
		private Func<string, string> _decrypt;
		delegate void SetSqlParameters(SqlParameterCollection parameters, I_3921 data);
		public void SetEncryptionMethods(Func<string, string> encrypt, Func<string, string> decrypt)
		{
			_encrypt = encrypt;
			_decrypt = decrypt;
		}
		/// <summary>
		/// Takes the ADO.NET objects out of the wrapper. The as casts yield null for anything that
		/// is not a SqlConnection or SqlTransaction, so a connection of another kind leaves
		/// _connection null and CheckConnection later throws. A null transaction means commands run
		/// outside any transaction.
		/// </summary>
		public void SetConnection(IDatabaseConnection connection)
		{
			_connection = connection.Connection as SqlConnection;
			_transaction = connection.Transaction as SqlTransaction; 
		}
        public DatabaseOperationResult Select(List<Object> dataItems)
        {
			CheckConnection();
			// Building the SQL first also fills the column cache, which GetDataIntoTableValue and
			// FillObjectFromDataRow then reuse.
			string selectSql = GetSelectSql();
			// The map must be filled before ExecuteData, which looks up each result row in it.
			// Duplicate Ids make ToDictionary throw here, outside ExecuteData's try, so the
			// exception reaches the caller instead of a failed result.
			FillDictionary(ChangeListType(dataItems));
			return ExecuteData(ChangeListType(dataItems), selectSql);
		}
        public DatabaseOperationResult Insert(List<Object> dataItems)
        {
			CheckConnection();
			string insertSql = GetInsertSql();
			// The count is taken on the raw list, before non-I_3921 items are filtered out. For
			// example, 999 objects take this branch and 1000 take the chunked one, even if some of
			// them are dropped later.
			if (dataItems.Count < 1000)
			{
				// A small list goes straight to ExecuteSql as one statement with the instance's
				// connection and transaction.
				return ExecuteSql(ChangeListType(dataItems),insertSql,_connection, _transaction); 
			}
			else
			{
				var connectionString = _connection.ConnectionString;
				var results = new ConcurrentBag<DatabaseOperationResult>();
				IEnumerable<List<Object>> chunks = SplitItemsByFormtype.ChunkBy(dataItems, 500);
				// Chunks run one after another. A failing chunk does not stop the later ones, and
				// nothing here undoes earlier chunks, so any rollback is up to whoever owns the
				// transaction.
				foreach (var chunk in chunks)
				{
					DatabaseOperationResult result = ExecuteSql(ChangeListType(chunk),insertSql,_connection, _transaction);
					results.Add(result);
				}
				// Returns the first failed result met while enumerating the bag. ConcurrentBag
				// gives no ordering, so when several chunks fail, which failure comes back is not
				// fixed.
				foreach (DatabaseOperationResult result in results)
				{
					if(!result.Success)
					{
						return result;
					}
				}
				// Every chunk succeeded by this point, so whichever result TryTake removes is a
				// success result.
				DatabaseOperationResult r;
				results.TryTake(out r); 
				return r; 
			}
        }
        /// <summary>
        /// Overwrites every table-type column of the rows whose Id matches an item. Items with no
        /// matching row change nothing and raise no error. FillDictionary still runs, so duplicate
        /// Ids throw before any SQL is sent.
        /// </summary>
        public DatabaseOperationResult Update(List<Object> dataItems)
        {
			CheckConnection();
			string updateSql = GetUpdateSql();
			FillDictionary(ChangeListType(dataItems));
			return ExecuteSql(ChangeListType(dataItems),updateSql ,_connection, _transaction); 
		}
        public DatabaseOperationResult Delete(List<Object> dataItems)
        {
			CheckConnection();
			string deleteSql = GetDeleteSql(); 
			FillDictionary(ChangeListType(dataItems));
			return ExecuteSql(ChangeListType(dataItems), deleteSql,_connection, _transaction); 
		}
        /// <summary>
        /// Keeps only items whose runtime type implements I_3921 and casts them, preserving order.
        /// Other objects are dropped without error. A null element throws NullReferenceException
        /// from GetType.
        /// </summary>
        private List<I_3921> ChangeListType(List<Object> objects)
        {
			var type = typeof(I_3921); 
			return objects.Where(q => type.IsAssignableFrom(q.GetType())).Select(q => (I_3921)q).ToList(); 
		}
        /// <summary>
        /// Uses the same filter as ChangeListType but returns the objects uncast, so a caller can
        /// pick out the items this class handles from a mixed list.
        /// </summary>
        public List<Object> ExtractOperableItems(List<Object> objects)
        {
			var type = typeof(I_3921);
			return objects.Where(q => type.IsAssignableFrom(q.GetType())).ToList();
		}
		/// <summary>
		/// Throws when SetConnection has not run or did not yield a SqlConnection. Every public
		/// operation calls it first.
		/// </summary>
		private void CheckConnection()
		{
			if (_connection == null)
			{
				throw new Exception("SetConnection must be called before other methods");
			}
		}
		private void ClearDictionaries()
		{
			_IdDataObjectDict.Clear(); 
		}
		/// <summary>
		/// Rebuilds the Id map from the given items. ClearDictionaries empties the current map,
		/// then ToDictionary replaces it with a new one. Two items sharing an Id make ToDictionary
		/// throw ArgumentException.
		/// </summary>
		private void FillDictionary(List<I_3921> dataItems)
		{
			ClearDictionaries();
			_IdDataObjectDict = dataItems.ToDictionary(x => x.Id, x => x); 
		}
		private DatabaseOperationResult ExecuteData(List<I_3921> dataItems, string sql)
		{
			if (_connection.State == ConnectionState.Closed)
			{
				// The connection is opened only when closed and is not closed afterwards, so the
				// caller owns its lifetime.
				_connection.Open();
			}
			using (var cmd = new SqlCommand())
			{
				if (_transaction != null)
				{
					cmd.Transaction = _transaction;
				}
				cmd.Connection = _connection;
				cmd.CommandType = CommandType.Text;
				cmd.CommandText = sql;
				DataTable parameterTable = GetDataIntoTableValue(dataItems);
				// The structured parameter type must be the table type whose columns
				// GetTableParameterColumnNames reads, because the DataTable is built from that
				// column list.
				SqlParameter parameter = new SqlParameter("@rows", SqlDbType.Structured) {Value = parameterTable, TypeName = "Forms2022.3921_tbl" }; 
				cmd.Parameters.Add(parameter);
				try
				{
					using (var sqlDataAdapter = new SqlDataAdapter(cmd))
					{
						var dataSet = new DataSet();
						sqlDataAdapter.Fill(dataSet);
						// Only the first result set is read; the SELECT built by GetSelectSql
						// returns just one.
						DataTable foundValues = dataSet.Tables[0]; 
						foreach (DataRow row in foundValues.Rows)
						{
							// Throwing here lands in the catch below. One unmatched row therefore
							// turns the whole call into a failed result, though objects mapped
							// before it keep their new values.
							I_3921 dataObject = this.FindDataObjectUsingDataRow(row);
							if (dataObject == null)
							{
								throw new Exception("Value not found when mapping results");
							}
							FillObjectFromDataRow(row, dataObject); 
						}
					}
					// An empty SQL string marks success; failures instead carry the exception and
					// the SQL text.
					return new DatabaseOperationResult(true, null, ""); 
				}
				catch(Exception ex)
				{
					return new DatabaseOperationResult(false, ex, sql);
				}
			}
		}
		/// <summary>
		/// Reads Id as Int64, so the column must come back as bigint; any other type or a NULL
		/// throws InvalidCastException. Returns null when the Id is not in the current map.
		/// </summary>
		private I_3921 FindDataObjectUsingDataRow(DataRow row)
		{
			var id = (Int64)row["Id"];
			if (_IdDataObjectDict.ContainsKey(id))
			{
				return _IdDataObjectDict[id]; 
			}
			return null; 
		}
		/// <summary>
		/// Copies each column that appears in the cached table-type column list from the row into
		/// the object. Properties for columns not in the list keep their current values, and Id is
		/// copied without a check. Columns are read by name, so the order of the SELECT list does
		/// not matter.
		/// </summary>
		private void FillObjectFromDataRow(DataRow row, I_3921 dataObject)
		{
			// The HashSet is built on each call so the many Contains checks below are
			// constant-time lookups.
			List<string> dataColumns = GetTableParameterColumnNames("Forms2022", "3921_tbl");
			HashSet<string> columnNames = new HashSet<string>();
			foreach (var column in dataColumns)
			{
				columnNames.Add(column);
			}
			dataObject.Id = (Int64)row["Id"]; 
			//VOID_
			if(columnNames.Contains("VOID_"))
			{
				// Field<Nullable<bool>> maps DBNull to null, so a NULL in the table clears the
				// property rather than leaving the old value.
				dataObject.VOID_ = row.Field<Nullable<bool>>("VOID_");
			}
			//TRANSFERORS_phone_
			if(columnNames.Contains("TRANSFERORS_phone_"))
			{
				dataObject.TRANSFERORS_phone_ = row.Field<string>("TRANSFERORS_phone_");
			}
			//CORRECTED_
			if(columnNames.Contains("CORRECTED_"))
			{
				dataObject.CORRECTED_ = row.Field<Nullable<bool>>("CORRECTED_");
			}
			//TRANSFERORS_Name1_
			if(columnNames.Contains("TRANSFERORS_Name1_"))
			{
				dataObject.TRANSFERORS_Name1_ = row.Field<string>("TRANSFERORS_Name1_");
			}
			//TRANSFERORS_address_1_
			if(columnNames.Contains("TRANSFERORS_address_1_"))
			{
				dataObject.TRANSFERORS_address_1_ = row.Field<string>("TRANSFERORS_address_1_");
			}
			//TRANSFERORS_address_2_
			if(columnNames.Contains("TRANSFERORS_address_2_"))
			{
				dataObject.TRANSFERORS_address_2_ = row.Field<string>("TRANSFERORS_address_2_");
			}
			//TRANSFERORS_city_
			if(columnNames.Contains("TRANSFERORS_city_"))
			{
				dataObject.TRANSFERORS_city_ = row.Field<string>("TRANSFERORS_city_");
			}
			//TRANSFERORS_country_code_
			if(columnNames.Contains("TRANSFERORS_country_code_"))
			{
				dataObject.TRANSFERORS_country_code_ = row.Field<string>("TRANSFERORS_country_code_");
			}
			//TRANSFERORS_ZIP_code_
			if(columnNames.Contains("TRANSFERORS_ZIP_code_"))
			{
				dataObject.TRANSFERORS_ZIP_code_ = row.Field<string>("TRANSFERORS_ZIP_code_");
			}
			//TRANSFERORS_TIN_
			if(columnNames.Contains("TRANSFERORS_TIN_"))
			{
				dataObject.TRANSFERORS_TIN_ = row.Field<string>("TRANSFERORS_TIN_");
			}
			//EMPLOYEES_TIN_
			if(columnNames.Contains("EMPLOYEES_TIN_"))
			{
				dataObject.EMPLOYEES_TIN_ = row.Field<string>("EMPLOYEES_TIN_");
			}
			//EMPLOYEES_Name1_
			if(columnNames.Contains("EMPLOYEES_Name1_"))
			{
				dataObject.EMPLOYEES_Name1_ = row.Field<string>("EMPLOYEES_Name1_");
			}
			//EMPLOYEES_Name2_
			if(columnNames.Contains("EMPLOYEES_Name2_"))
			{
				dataObject.EMPLOYEES_Name2_ = row.Field<string>("EMPLOYEES_Name2_");
			}
			//EMPLOYEES_address_1_
			if(columnNames.Contains("EMPLOYEES_address_1_"))
			{
				dataObject.EMPLOYEES_address_1_ = row.Field<string>("EMPLOYEES_address_1_");
			}
			//EMPLOYEES_city_
			if(columnNames.Contains("EMPLOYEES_city_"))
			{
				dataObject.EMPLOYEES_city_ = row.Field<string>("EMPLOYEES_city_");
			}
			//EMPLOYEES_state_
			if(columnNames.Contains("EMPLOYEES_state_"))
			{
				dataObject.EMPLOYEES_state_ = row.Field<string>("EMPLOYEES_state_");
			}
			//EMPLOYEES_country_
			if(columnNames.Contains("EMPLOYEES_country_"))
			{
				dataObject.EMPLOYEES_country_ = row.Field<string>("EMPLOYEES_country_");
			}
			//EMPLOYEES_ZIP_
			if(columnNames.Contains("EMPLOYEES_ZIP_"))
			{
				dataObject.EMPLOYEES_ZIP_ = row.Field<string>("EMPLOYEES_ZIP_");
			}
			//Date_option_granted_
			if(columnNames.Contains("Date_option_granted_"))
			{
				dataObject.Date_option_granted_ = row.Field<Nullable<DateTime>>("Date_option_granted_");
			}
			//Date_option_exercised_
			if(columnNames.Contains("Date_option_exercised_"))
			{
				dataObject.Date_option_exercised_ = row.Field<Nullable<DateTime>>("Date_option_exercised_");
			}
			//Exercise_price_PerShare_
			if(columnNames.Contains("Exercise_price_PerShare_"))
			{
				// Field<Nullable<Decimal>> needs the value to come back as decimal; a column of
				// another numeric type throws InvalidCastException.
				dataObject.Exercise_price_PerShare_ = row.Field<Nullable<Decimal>>("Exercise_price_PerShare_");
			}
			//FMV_PerShare_exercise_date_
			if(columnNames.Contains("FMV_PerShare_exercise_date_"))
			{
				dataObject.FMV_PerShare_exercise_date_ = row.Field<Nullable<Decimal>>("FMV_PerShare_exercise_date_");
			}
			//No_shares_transferred_
			if(columnNames.Contains("No_shares_transferred_"))
			{
				dataObject.No_shares_transferred_ = row.Field<string>("No_shares_transferred_");
			}
			//Other_than_transferor_info_
			if(columnNames.Contains("Other_than_transferor_info_"))
			{
				dataObject.Other_than_transferor_info_ = row.Field<string>("Other_than_transferor_info_");
			}
			//Account_number_
			if(columnNames.Contains("Account_number_"))
			{
				dataObject.Account_number_ = row.Field<string>("Account_number_");
			}
			//TRANSFERORS_telephone_number_
			if(columnNames.Contains("TRANSFERORS_telephone_number_"))
			{
				dataObject.TRANSFERORS_telephone_number_ = row.Field<string>("TRANSFERORS_telephone_number_");
			}
			//TRANSFERORS_state_
			if(columnNames.Contains("TRANSFERORS_state_"))
			{
				dataObject.TRANSFERORS_state_ = row.Field<string>("TRANSFERORS_state_");
			}
			//TRANSFERORS_email_
			if(columnNames.Contains("TRANSFERORS_email_"))
			{
				dataObject.TRANSFERORS_email_ = row.Field<string>("TRANSFERORS_email_");
			}
			//EMPLOYEES_email_
			if(columnNames.Contains("EMPLOYEES_email_"))
			{
				dataObject.EMPLOYEES_email_ = row.Field<string>("EMPLOYEES_email_");
			}
			//EMPLOYEES_phone_
			if(columnNames.Contains("EMPLOYEES_phone_"))
			{
				dataObject.EMPLOYEES_phone_ = row.Field<string>("EMPLOYEES_phone_");
			}
		}
		private DatabaseOperationResult ExecuteSql(List<I_3921> dataItems, string sql, SqlConnection connection, SqlTransaction transaction)
		{
			if (connection.State == ConnectionState.Closed)
			{
				connection.Open();
			}
			using (var cmd = new SqlCommand())
			{
				if (transaction != null)
				{
					cmd.Transaction = transaction; 
				}
				cmd.Connection = connection;
				cmd.CommandType = CommandType.Text;
				cmd.CommandText = sql;
				DataTable parameterTable = GetDataIntoTableValue(dataItems);
				SqlParameter parameter = new SqlParameter("@rows", SqlDbType.Structured) {Value = parameterTable, TypeName = "Forms2022.3921_tbl" }; 
				cmd.Parameters.Add(parameter);
				try
				{
					// The rows-affected count is discarded, so an Update or Delete that matches no
					// rows still reports success.
					cmd.ExecuteNonQuery();
					return new DatabaseOperationResult(true, null, "");
				}
				catch(Exception ex)
				{
				 	return new DatabaseOperationResult(false, ex, sql);
				}
			}
		}
		private DataTable GetDataIntoTableValue(List<I_3921> dataItems)
		{
			DataTable parameterTable = new DataTable();
			List<string> dataColumns = GetTableParameterColumnNames("Forms2022", "3921_tbl");
			HashSet<string> columnNames = new HashSet<string>(); 
			foreach (var column in dataColumns)
			{
				parameterTable.Columns.Add(column);
				columnNames.Add(column); 
			}
			foreach (var item in dataItems)
			{
				DataRow newRow = parameterTable.NewRow();
				// Id is set without a column check, so the table type must contain an Id column or
				// this indexer throws.
				newRow["Id"] = item.Id;
				//VOID_
				if(columnNames.Contains("VOID_"))
				{
					// An empty nullable bool is stored as DBNull. The later fields are assigned as
					// they are, without this branch.
					if (item.VOID_.HasValue)
					{
						newRow["VOID_"] = item.VOID_; 
					}
					else
					{
						newRow["VOID_"] = DBNull.Value;
					}
				}
				//CORRECTED_
				if(columnNames.Contains("CORRECTED_"))
				{
					if (item.CORRECTED_.HasValue)
					{
						newRow["CORRECTED_"] = item.CORRECTED_; 
					}
					else
					{
						newRow["CORRECTED_"] = DBNull.Value;
					}
				}
				//TRANSFERORS_Name1_
				if(columnNames.Contains("TRANSFERORS_Name1_"))
				{
					newRow["TRANSFERORS_Name1_"] = item.TRANSFERORS_Name1_;
				}
				//TRANSFERORS_address_1_
				if(columnNames.Contains("TRANSFERORS_address_1_"))
				{
					newRow["TRANSFERORS_address_1_"] = item.TRANSFERORS_address_1_;
				}
				//TRANSFERORS_address_2_
				if(columnNames.Contains("TRANSFERORS_address_2_"))
				{
					newRow["TRANSFERORS_address_2_"] = item.TRANSFERORS_address_2_;
				}
				//TRANSFERORS_city_
				if(columnNames.Contains("TRANSFERORS_city_"))
				{
					newRow["TRANSFERORS_city_"] = item.TRANSFERORS_city_;
				}
				//TRANSFERORS_country_code_
				if(columnNames.Contains("TRANSFERORS_country_code_"))
				{
					newRow["TRANSFERORS_country_code_"] = item.TRANSFERORS_country_code_;
				}
				//TRANSFERORS_ZIP_code_
				if(columnNames.Contains("TRANSFERORS_ZIP_code_"))
				{
					newRow["TRANSFERORS_ZIP_code_"] = item.TRANSFERORS_ZIP_code_;
				}
				//TRANSFERORS_TIN_
				if(columnNames.Contains("TRANSFERORS_TIN_"))
				{
					newRow["TRANSFERORS_TIN_"] = item.TRANSFERORS_TIN_;
				}
				//EMPLOYEES_TIN_
				if(columnNames.Contains("EMPLOYEES_TIN_"))
				{
					newRow["EMPLOYEES_TIN_"] = item.EMPLOYEES_TIN_;
				}
				//EMPLOYEES_Name1_
				if(columnNames.Contains("EMPLOYEES_Name1_"))
				{
					newRow["EMPLOYEES_Name1_"] = item.EMPLOYEES_Name1_;
				}
				//EMPLOYEES_Name2_
				if(columnNames.Contains("EMPLOYEES_Name2_"))
				{
					newRow["EMPLOYEES_Name2_"] = item.EMPLOYEES_Name2_;
				}
				//EMPLOYEES_address_1_
				if(columnNames.Contains("EMPLOYEES_address_1_"))
				{
					newRow["EMPLOYEES_address_1_"] = item.EMPLOYEES_address_1_;
				}
				//EMPLOYEES_city_
				if(columnNames.Contains("EMPLOYEES_city_"))
				{
					newRow["EMPLOYEES_city_"] = item.EMPLOYEES_city_;
				}
				//EMPLOYEES_state_
				if(columnNames.Contains("EMPLOYEES_state_"))
				{
					newRow["EMPLOYEES_state_"] = item.EMPLOYEES_state_;
				}
				//EMPLOYEES_country_
				if(columnNames.Contains("EMPLOYEES_country_"))
				{
					newRow["EMPLOYEES_country_"] = item.EMPLOYEES_country_;
				}
				//EMPLOYEES_ZIP_
				if(columnNames.Contains("EMPLOYEES_ZIP_"))
				{
					newRow["EMPLOYEES_ZIP_"] = item.EMPLOYEES_ZIP_;
				}
				//Date_option_granted_
				if(columnNames.Contains("Date_option_granted_"))
				{
					// Nullable DateTime and decimal values are assigned directly, with no DBNull
					// branch like the one used for VOID_ and CORRECTED_.
					newRow["Date_option_granted_"] = item.Date_option_granted_;
				}
				//Date_option_exercised_
				if(columnNames.Contains("Date_option_exercised_"))
				{
					newRow["Date_option_exercised_"] = item.Date_option_exercised_;
				}
				//Exercise_price_PerShare_
				if(columnNames.Contains("Exercise_price_PerShare_"))
				{
					newRow["Exercise_price_PerShare_"] = item.Exercise_price_PerShare_;
				}
				//FMV_PerShare_exercise_date_
				if(columnNames.Contains("FMV_PerShare_exercise_date_"))
				{
					newRow["FMV_PerShare_exercise_date_"] = item.FMV_PerShare_exercise_date_;
				}
				//No_shares_transferred_
				if(columnNames.Contains("No_shares_transferred_"))
				{
					newRow["No_shares_transferred_"] = item.No_shares_transferred_;
				}
				//Other_than_transferor_info_
				if(columnNames.Contains("Other_than_transferor_info_"))
				{
					newRow["Other_than_transferor_info_"] = item.Other_than_transferor_info_;
				}
				//Account_number_
				if(columnNames.Contains("Account_number_"))
				{
					newRow["Account_number_"] = item.Account_number_;
				}
				//TRANSFERORS_telephone_number_
				if(columnNames.Contains("TRANSFERORS_telephone_number_"))
				{
					newRow["TRANSFERORS_telephone_number_"] = item.TRANSFERORS_telephone_number_;
				}
				//TRANSFERORS_state_
				if(columnNames.Contains("TRANSFERORS_state_"))
				{
					newRow["TRANSFERORS_state_"] = item.TRANSFERORS_state_;
				}
				//TRANSFERORS_email_
				if(columnNames.Contains("TRANSFERORS_email_"))
				{
					newRow["TRANSFERORS_email_"] = item.TRANSFERORS_email_;
				}
				//EMPLOYEES_email_
				if(columnNames.Contains("EMPLOYEES_email_"))
				{
					newRow["EMPLOYEES_email_"] = item.EMPLOYEES_email_;
				}
				//EMPLOYEES_phone_
				if(columnNames.Contains("EMPLOYEES_phone_"))
				{
					newRow["EMPLOYEES_phone_"] = item.EMPLOYEES_phone_;
				}
				//TRANSFERORS_phone_
				if(columnNames.Contains("TRANSFERORS_phone_"))
				{
					newRow["TRANSFERORS_phone_"] = item.TRANSFERORS_phone_;
				}
				// Rows are added in the order of dataItems, and nothing here checks them for
				// duplicate Ids.
				parameterTable.Rows.Add(newRow); 
			}
			return parameterTable; 
		}
		private string GetInsertSql()
		{
			List<string> dataColumns = GetTableParameterColumnNames("Forms2022", "3921_tbl");
			HashSet<string> columnNames = new HashSet<string>(); 
			foreach (var column in dataColumns)
			{
				columnNames.Add(column); 
			}
			string sql = "INSERT INTO [Forms2022].[3921] (";
			string selectSql = ") SELECT "; 
			// Id is always written, so each list ends with ", " and the trim below always has a
			// separator to remove.
			sql += "[Id], ";
			selectSql += "[Id], ";
			//VOID_
			if(columnNames.Contains("VOID_"))
			{
				sql += "[VOID_], ";
				selectSql += "[VOID_], ";
			}
			//CORRECTED_
			if(columnNames.Contains("CORRECTED_"))
			{
				sql += "[CORRECTED_], ";
				selectSql += "[CORRECTED_], ";
			}
			//TRANSFERORS_Name1_
			if(columnNames.Contains("TRANSFERORS_Name1_"))
			{
				sql += "[TRANSFERORS_Name1_], ";
				selectSql += "[TRANSFERORS_Name1_], ";
			}
			//TRANSFERORS_address_1_
			if(columnNames.Contains("TRANSFERORS_address_1_"))
			{
				sql += "[TRANSFERORS_address_1_], ";
				selectSql += "[TRANSFERORS_address_1_], ";
			}
			//TRANSFERORS_address_2_
			if(columnNames.Contains("TRANSFERORS_address_2_"))
			{
				sql += "[TRANSFERORS_address_2_], ";
				selectSql += "[TRANSFERORS_address_2_], ";
			}
			//TRANSFERORS_city_
			if(columnNames.Contains("TRANSFERORS_city_"))
			{
				sql += "[TRANSFERORS_city_], ";
				selectSql += "[TRANSFERORS_city_], ";
			}
			//TRANSFERORS_country_code_
			if(columnNames.Contains("TRANSFERORS_country_code_"))
			{
				sql += "[TRANSFERORS_country_code_], ";
				selectSql += "[TRANSFERORS_country_code_], ";
			}
			//TRANSFERORS_ZIP_code_
			if(columnNames.Contains("TRANSFERORS_ZIP_code_"))
			{
				sql += "[TRANSFERORS_ZIP_code_], ";
				selectSql += "[TRANSFERORS_ZIP_code_], ";
			}
			//TRANSFERORS_TIN_
			if(columnNames.Contains("TRANSFERORS_TIN_"))
			{
				sql += "[TRANSFERORS_TIN_], ";
				selectSql += "[TRANSFERORS_TIN_], ";
			}
			//EMPLOYEES_TIN_
			if(columnNames.Contains("EMPLOYEES_TIN_"))
			{
				sql += "[EMPLOYEES_TIN_], ";
				selectSql += "[EMPLOYEES_TIN_], ";
			}
			//EMPLOYEES_Name1_
			if(columnNames.Contains("EMPLOYEES_Name1_"))
			{
				sql += "[EMPLOYEES_Name1_], ";
				selectSql += "[EMPLOYEES_Name1_], ";
			}
			//EMPLOYEES_Name2_
			if(columnNames.Contains("EMPLOYEES_Name2_"))
			{
				sql += "[EMPLOYEES_Name2_], ";
				selectSql += "[EMPLOYEES_Name2_], ";
			}
			//EMPLOYEES_address_1_
			if(columnNames.Contains("EMPLOYEES_address_1_"))
			{
				sql += "[EMPLOYEES_address_1_], ";
				selectSql += "[EMPLOYEES_address_1_], ";
			}
			//EMPLOYEES_city_
			if(columnNames.Contains("EMPLOYEES_city_"))
			{
				sql += "[EMPLOYEES_city_], ";
				selectSql += "[EMPLOYEES_city_], ";
			}
			//EMPLOYEES_state_
			if(columnNames.Contains("EMPLOYEES_state_"))
			{
				sql += "[EMPLOYEES_state_], ";
				selectSql += "[EMPLOYEES_state_], ";
			}
			//EMPLOYEES_country_
			if(columnNames.Contains("EMPLOYEES_country_"))
			{
				sql += "[EMPLOYEES_country_], ";
				selectSql += "[EMPLOYEES_country_], ";
			}
			//EMPLOYEES_ZIP_
			if(columnNames.Contains("EMPLOYEES_ZIP_"))
			{
				sql += "[EMPLOYEES_ZIP_], ";
				selectSql += "[EMPLOYEES_ZIP_], ";
			}
			//Date_option_granted_
			if(columnNames.Contains("Date_option_granted_"))
			{
				sql += "[Date_option_granted_], ";
				selectSql += "[Date_option_granted_], ";
			}
			//Date_option_exercised_
			if(columnNames.Contains("Date_option_exercised_"))
			{
				sql += "[Date_option_exercised_], ";
				selectSql += "[Date_option_exercised_], ";
			}
			//Exercise_price_PerShare_
			if(columnNames.Contains("Exercise_price_PerShare_"))
			{
				sql += "[Exercise_price_PerShare_], ";
				selectSql += "[Exercise_price_PerShare_], ";
			}
			//FMV_PerShare_exercise_date_
			if(columnNames.Contains("FMV_PerShare_exercise_date_"))
			{
				sql += "[FMV_PerShare_exercise_date_], ";
				selectSql += "[FMV_PerShare_exercise_date_], ";
			}
			//No_shares_transferred_
			if(columnNames.Contains("No_shares_transferred_"))
			{
				sql += "[No_shares_transferred_], ";
				selectSql += "[No_shares_transferred_], ";
			}
			//Other_than_transferor_info_
			if(columnNames.Contains("Other_than_transferor_info_"))
			{
				sql += "[Other_than_transferor_info_], ";
				selectSql += "[Other_than_transferor_info_], ";
			}
			//Account_number_
			if(columnNames.Contains("Account_number_"))
			{
				sql += "[Account_number_], ";
				selectSql += "[Account_number_], ";
			}
			//TRANSFERORS_telephone_number_
			if(columnNames.Contains("TRANSFERORS_telephone_number_"))
			{
				sql += "[TRANSFERORS_telephone_number_], ";
				selectSql += "[TRANSFERORS_telephone_number_], ";
			}
			//TRANSFERORS_state_
			if(columnNames.Contains("TRANSFERORS_state_"))
			{
				sql += "[TRANSFERORS_state_], ";
				selectSql += "[TRANSFERORS_state_], ";
			}
			//TRANSFERORS_email_
			if(columnNames.Contains("TRANSFERORS_email_"))
			{
				sql += "[TRANSFERORS_email_], ";
				selectSql += "[TRANSFERORS_email_], ";
			}
			//EMPLOYEES_email_
			if(columnNames.Contains("EMPLOYEES_email_"))
			{
				sql += "[EMPLOYEES_email_], ";
				selectSql += "[EMPLOYEES_email_], ";
			}
			//EMPLOYEES_phone_
			if(columnNames.Contains("EMPLOYEES_phone_"))
			{
				sql += "[EMPLOYEES_phone_], ";
				selectSql += "[EMPLOYEES_phone_], ";
			}
			//TRANSFERORS_phone_
			if(columnNames.Contains("TRANSFERORS_phone_"))
			{
				sql += "[TRANSFERORS_phone_], ";
				selectSql += "[TRANSFERORS_phone_], ";
			}
			// Drops the trailing ", " left by the last column appended to each list, before the
			// two halves are joined.
			sql = sql.Substring(0, sql.Length - 2);
			selectSql = selectSql.Substring(0, selectSql.Length - 2);

			return sql + selectSql + " FROM @rows"; 
		}
		private string GetUpdateSql()
		{
			List<string> dataColumns = GetTableParameterColumnNames("Forms2022", "3921_tbl");
			HashSet<string> columnNames = new HashSet<string>(); 
			foreach (var column in dataColumns)
			{
				columnNames.Add(column); 
			}
			string sql = "UPDATE a SET ";
			string fromSql = " FROM [Forms2022].[3921] a INNER JOIN @rows b "; 
			string onSql = "ON a.[Id] = b.Id";
			//VOID_
			if(columnNames.Contains("VOID_"))
			{
				sql += "a.[VOID_] = b.[VOID_], ";
			}
			//CORRECTED_
			if(columnNames.Contains("CORRECTED_"))
			{
				sql += "a.[CORRECTED_] = b.[CORRECTED_], ";
			}
			//TRANSFERORS_Name1_
			if(columnNames.Contains("TRANSFERORS_Name1_"))
			{
				sql += "a.[TRANSFERORS_Name1_] = b.[TRANSFERORS_Name1_], ";
			}
			//TRANSFERORS_address_1_
			if(columnNames.Contains("TRANSFERORS_address_1_"))
			{
				sql += "a.[TRANSFERORS_address_1_] = b.[TRANSFERORS_address_1_], ";
			}
			//TRANSFERORS_address_2_
			if(columnNames.Contains("TRANSFERORS_address_2_"))
			{
				sql += "a.[TRANSFERORS_address_2_] = b.[TRANSFERORS_address_2_], ";
			}
			//TRANSFERORS_city_
			if(columnNames.Contains("TRANSFERORS_city_"))
			{
				sql += "a.[TRANSFERORS_city_] = b.[TRANSFERORS_city_], ";
			}
			//TRANSFERORS_country_code_
			if(columnNames.Contains("TRANSFERORS_country_code_"))
			{
				sql += "a.[TRANSFERORS_country_code_] = b.[TRANSFERORS_country_code_], ";
			}
			//TRANSFERORS_ZIP_code_
			if(columnNames.Contains("TRANSFERORS_ZIP_code_"))
			{
				sql += "a.[TRANSFERORS_ZIP_code_] = b.[TRANSFERORS_ZIP_code_], ";
			}
			//TRANSFERORS_TIN_
			if(columnNames.Contains("TRANSFERORS_TIN_"))
			{
				sql += "a.[TRANSFERORS_TIN_] = b.[TRANSFERORS_TIN_], ";
			}
			//EMPLOYEES_TIN_
			if(columnNames.Contains("EMPLOYEES_TIN_"))
			{
				sql += "a.[EMPLOYEES_TIN_] = b.[EMPLOYEES_TIN_], ";
			}
			//EMPLOYEES_Name1_
			if(columnNames.Contains("EMPLOYEES_Name1_"))
			{
				sql += "a.[EMPLOYEES_Name1_] = b.[EMPLOYEES_Name1_], ";
			}
			//EMPLOYEES_Name2_
			if(columnNames.Contains("EMPLOYEES_Name2_"))
			{
				sql += "a.[EMPLOYEES_Name2_] = b.[EMPLOYEES_Name2_], ";
			}
			//EMPLOYEES_address_1_
			if(columnNames.Contains("EMPLOYEES_address_1_"))
			{
				sql += "a.[EMPLOYEES_address_1_] = b.[EMPLOYEES_address_1_], ";
			}
			//EMPLOYEES_city_
			if(columnNames.Contains("EMPLOYEES_city_"))
			{
				sql += "a.[EMPLOYEES_city_] = b.[EMPLOYEES_city_], ";
			}
			//EMPLOYEES_state_
			if(columnNames.Contains("EMPLOYEES_state_"))
			{
				sql += "a.[EMPLOYEES_state_] = b.[EMPLOYEES_state_], ";
			}
			//EMPLOYEES_country_
			if(columnNames.Contains("EMPLOYEES_country_"))
			{
				sql += "a.[EMPLOYEES_country_] = b.[EMPLOYEES_country_], ";
			}
			//EMPLOYEES_ZIP_
			if(columnNames.Contains("EMPLOYEES_ZIP_"))
			{
				sql += "a.[EMPLOYEES_ZIP_] = b.[EMPLOYEES_ZIP_], ";
			}
			//Date_option_granted_
			if(columnNames.Contains("Date_option_granted_"))
			{
				sql += "a.[Date_option_granted_] = b.[Date_option_granted_], ";
			}
			//Date_option_exercised_
			if(columnNames.Contains("Date_option_exercised_"))
			{
				sql += "a.[Date_option_exercised_] = b.[Date_option_exercised_], ";
			}
			//Exercise_price_PerShare_
			if(columnNames.Contains("Exercise_price_PerShare_"))
			{
				sql += "a.[Exercise_price_PerShare_] = b.[Exercise_price_PerShare_], ";
			}
			//FMV_PerShare_exercise_date_
			if(columnNames.Contains("FMV_PerShare_exercise_date_"))
			{
				sql += "a.[FMV_PerShare_exercise_date_] = b.[FMV_PerShare_exercise_date_], ";
			}
			//No_shares_transferred_
			if(columnNames.Contains("No_shares_transferred_"))
			{
				sql += "a.[No_shares_transferred_] = b.[No_shares_transferred_], ";
			}
			//Other_than_transferor_info_
			if(columnNames.Contains("Other_than_transferor_info_"))
			{
				sql += "a.[Other_than_transferor_info_] = b.[Other_than_transferor_info_], ";
			}
			//Account_number_
			if(columnNames.Contains("Account_number_"))
			{
				sql += "a.[Account_number_] = b.[Account_number_], ";
			}
			//TRANSFERORS_telephone_number_
			if(columnNames.Contains("TRANSFERORS_telephone_number_"))
			{
				sql += "a.[TRANSFERORS_telephone_number_] = b.[TRANSFERORS_telephone_number_], ";
			}
			//TRANSFERORS_state_
			if(columnNames.Contains("TRANSFERORS_state_"))
			{
				sql += "a.[TRANSFERORS_state_] = b.[TRANSFERORS_state_], ";
			}
			//TRANSFERORS_email_
			if(columnNames.Contains("TRANSFERORS_email_"))
			{
				sql += "a.[TRANSFERORS_email_] = b.[TRANSFERORS_email_], ";
			}
			//EMPLOYEES_email_
			if(columnNames.Contains("EMPLOYEES_email_"))
			{
				sql += "a.[EMPLOYEES_email_] = b.[EMPLOYEES_email_], ";
			}
			//EMPLOYEES_phone_
			if(columnNames.Contains("EMPLOYEES_phone_"))
			{
				sql += "a.[EMPLOYEES_phone_] = b.[EMPLOYEES_phone_], ";
			}
			//TRANSFERORS_phone_
			if(columnNames.Contains("TRANSFERORS_phone_"))
			{
				sql += "a.[TRANSFERORS_phone_] = b.[TRANSFERORS_phone_], ";
			}
			// Removes the ", " after the last assignment before the FROM and ON clauses are
			// appended.
			sql = sql.Substring(0, sql.Length - 2);
			return sql + fromSql + onSql; 
		}
		private string GetSelectSql()
		{
			List<string> dataColumns = GetTableParameterColumnNames("Forms2022", "3921_tbl");
			HashSet<string> columnNames = new HashSet<string>(); 
			foreach (var column in dataColumns)
			{
				columnNames.Add(column); 
			}
			string sql = "SELECT a.[Id], ";
			string fromSql = " FROM [Forms2022].[3921] a INNER JOIN @rows b "; 
			string onSql = "ON a.[Id] = b.Id";
			//VOID_
			if(columnNames.Contains("VOID_"))
			{
				sql += "a.[VOID_], ";
			}
			//CORRECTED_
			if(columnNames.Contains("CORRECTED_"))
			{
				sql += "a.[CORRECTED_], ";
			}
			//TRANSFERORS_Name1_
			if(columnNames.Contains("TRANSFERORS_Name1_"))
			{
				sql += "a.[TRANSFERORS_Name1_], ";
			}
			//TRANSFERORS_address_1_
			if(columnNames.Contains("TRANSFERORS_address_1_"))
			{
				sql += "a.[TRANSFERORS_address_1_], ";
			}
			//TRANSFERORS_address_2_
			if(columnNames.Contains("TRANSFERORS_address_2_"))
			{
				sql += "a.[TRANSFERORS_address_2_], ";
			}
			//TRANSFERORS_city_
			if(columnNames.Contains("TRANSFERORS_city_"))
			{
				sql += "a.[TRANSFERORS_city_], ";
			}
			//TRANSFERORS_country_code_
			if(columnNames.Contains("TRANSFERORS_country_code_"))
			{
				sql += "a.[TRANSFERORS_country_code_], ";
			}
			//TRANSFERORS_ZIP_code_
			if(columnNames.Contains("TRANSFERORS_ZIP_code_"))
			{
				sql += "a.[TRANSFERORS_ZIP_code_], ";
			}
			//TRANSFERORS_TIN_
			if(columnNames.Contains("TRANSFERORS_TIN_"))
			{
				sql += "a.[TRANSFERORS_TIN_], ";
			}
			//EMPLOYEES_TIN_
			if(columnNames.Contains("EMPLOYEES_TIN_"))
			{
				sql += "a.[EMPLOYEES_TIN_], ";
			}
			//EMPLOYEES_Name1_
			if(columnNames.Contains("EMPLOYEES_Name1_"))
			{
				sql += "a.[EMPLOYEES_Name1_], ";
			}
			//EMPLOYEES_Name2_
			if(columnNames.Contains("EMPLOYEES_Name2_"))
			{
				sql += "a.[EMPLOYEES_Name2_], ";
			}
			//EMPLOYEES_address_1_
			if(columnNames.Contains("EMPLOYEES_address_1_"))
			{
				sql += "a.[EMPLOYEES_address_1_], ";
			}
			//EMPLOYEES_city_
			if(columnNames.Contains("EMPLOYEES_city_"))
			{
				sql += "a.[EMPLOYEES_city_], ";
			}
			//EMPLOYEES_state_
			if(columnNames.Contains("EMPLOYEES_state_"))
			{
				sql += "a.[EMPLOYEES_state_], ";
			}
			//EMPLOYEES_country_
			if(columnNames.Contains("EMPLOYEES_country_"))
			{
				sql += "a.[EMPLOYEES_country_], ";
			}
			//EMPLOYEES_ZIP_
			if(columnNames.Contains("EMPLOYEES_ZIP_"))
			{
				sql += "a.[EMPLOYEES_ZIP_], ";
			}
			//Date_option_granted_
			if(columnNames.Contains("Date_option_granted_"))
			{
				sql += "a.[Date_option_granted_], ";
			}
			//Date_option_exercised_
			if(columnNames.Contains("Date_option_exercised_"))
			{
				sql += "a.[Date_option_exercised_], ";
			}
			//Exercise_price_PerShare_
			if(columnNames.Contains("Exercise_price_PerShare_"))
			{
				sql += "a.[Exercise_price_PerShare_], ";
			}
			//FMV_PerShare_exercise_date_
			if(columnNames.Contains("FMV_PerShare_exercise_date_"))
			{
				sql += "a.[FMV_PerShare_exercise_date_], ";
			}
			//No_shares_transferred_
			if(columnNames.Contains("No_shares_transferred_"))
			{
				sql += "a.[No_shares_transferred_], ";
			}
			//Other_than_transferor_info_
			if(columnNames.Contains("Other_than_transferor_info_"))
			{
				sql += "a.[Other_than_transferor_info_], ";
			}
			//Account_number_
			if(columnNames.Contains("Account_number_"))
			{
				sql += "a.[Account_number_], ";
			}
			//TRANSFERORS_telephone_number_
			if(columnNames.Contains("TRANSFERORS_telephone_number_"))
			{
				sql += "a.[TRANSFERORS_telephone_number_], ";
			}
			//TRANSFERORS_state_
			if(columnNames.Contains("TRANSFERORS_state_"))
			{
				sql += "a.[TRANSFERORS_state_], ";
			}
			//TRANSFERORS_email_
			if(columnNames.Contains("TRANSFERORS_email_"))
			{
				sql += "a.[TRANSFERORS_email_], ";
			}
			//EMPLOYEES_email_
			if(columnNames.Contains("EMPLOYEES_email_"))
			{
				sql += "a.[EMPLOYEES_email_], ";
			}
			//EMPLOYEES_phone_
			if(columnNames.Contains("EMPLOYEES_phone_"))
			{
				sql += "a.[EMPLOYEES_phone_], ";
			}
			//TRANSFERORS_phone_
			if(columnNames.Contains("TRANSFERORS_phone_"))
			{
				sql += "a.[TRANSFERORS_phone_], ";
			}
			// The leading a.[Id] guarantees a trailing ", " here even when no optional column is
			// present.
			sql = sql.Substring(0, sql.Length - 2);
			return sql + fromSql + onSql; 
		}
		private string GetDeleteSql()
		{
			string deleteSql = "DELETE a ";
			string fromSql = "FROM [Forms2022].[3921] a INNER JOIN @rows b "; 
			string onSql = "ON a.[Id] = b.Id";
			return deleteSql + fromSql + onSql; 
		}
		/// <summary>
		/// The field is static, so the column list read by the first instance that asks is shared
		/// by every instance of this class in the process.
		/// </summary>
		private static List<string> _tableColumnNames = new List<string>(); 
		/// <summary>
		/// Returns the table type's column names in declaration order. Once the cache is non-empty
		/// it is returned at once, whatever schema and type names are passed. An empty result is
		/// not cached, so the query runs again on the next call. The cached list itself is
		/// returned, so a caller that changes it changes what every later call sees.
		/// </summary>
		public List<string> GetTableParameterColumnNames(string schemaName, string tableTypeName)
		{
			if (_tableColumnNames.Count > 0)
			{
				return _tableColumnNames; 
			}
			// Opens the connection if needed and leaves it open for the operation that follows.
			if (_connection.State == ConnectionState.Closed)
			{
				_connection.Open();
			}
			var columnNames = new List<string>(); 
			// Joins the table type to the columns of its table object and to its schema. ORDER BY
			// c.column_id gives declaration order, which the parameter DataTable must follow.
			string sql = @"SELECT c.name AS ColumnName
                FROM sys.table_types tt
                	INNER JOIN sys.columns c ON c.object_id = tt.type_table_object_id
                	INNER JOIN sys.schemas s ON tt.schema_id=s.schema_id
                WHERE tt.name=@tableTypeName
                	AND s.name=@schemaName
                	ORDER BY tt.name, c.column_id";
            using (var cmd = new SqlCommand())
            {
                // A command on a connection with a pending local transaction must be enlisted in
                // it, so the metadata query joins the same transaction.
                if (_transaction != null)
                {
                     cmd.Transaction = _transaction;  
                }
                cmd.Connection = _connection;
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = sql;
                cmd.Parameters.AddWithValue("tableTypeName", tableTypeName);
                cmd.Parameters.AddWithValue("schemaName", schemaName);
				using (var sqlDataAdapter = new SqlDataAdapter(cmd))
				{
					var dataSet = new DataSet();
					sqlDataAdapter.Fill(dataSet);
					DataTable dataTable = dataSet.Tables[0];
					foreach (DataRow row in dataTable.Rows)
					{
						// ToString is safe on the name column, which sys.columns never returns as
						// NULL for a real column.
						columnNames.Add(row["ColumnName"].ToString()); 
					}
				}
            }
            // Caches the list for every later call in the process, across all instances and both
            // name arguments.
            _tableColumnNames = columnNames;
            return columnNames; 
		}
	}
}
