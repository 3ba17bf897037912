using System;
using System.IO;
using Mono.Data.Sqlcipher;
using Android.OS;
using Android.Runtime;
using Torritix.SeltaRen.PortableLib;
using Torritix.SeltaRen.DBKeyProtection;


namespace Torritix.SeltaRen.SecureDatabase
{
	using DBKeyProt = Torritix.SeltaRen.DBKeyProtection.DBKeyProtection;
	/// <summary>
	/// Static helpers over a single SQLCipher-encrypted file. Every method opens its own keyed
	/// connection and reports failure through its return value plus
	/// SeltaRenSingleton.AppGlobalError, never by throwing.
	/// </summary>
	public class SecureDatabaseAccess
	{
        // This constant is the current DDPM Database schema Version (1.5)
        private const int DDPM1_5_DBschema = 1;

        //The DB Schema (All SQL Statements)
		static string schema_create = "CREATE TABLE [Items] (PCIndex INTEGER PRIMARY KEY ASC, " +
											 "OTPSeed BLOB, OTPStep BLOB, OTPCount INTEGER, OTPLen INTEGER, PinPolicy INTEGER, ProvType INTEGER, " +
											 "PCModel TEXT, PCfName TEXT)";
		/// <summary>
		/// Named parameters let the Add calls in EnrollNewPCdata bind by name, so their order need
		/// not match the column list. PCIndex is an INTEGER PRIMARY KEY, so inserting an index that
		/// is already present fails with a constraint error, which the enroll method reports as
		/// EnrollDbException.
		/// </summary>
		static string schema_insert = "INSERT INTO [Items] " +
			"([OTPSeed],[OTPStep],[OTPCount],[OTPLen],[PinPolicy],[ProvType],[PCModel],[PCfName],[PCIndex]) VALUES (@seed,@step,@count,@length,@pinpolicy,@provtype,@model,@pcfname,@pcindex)";
		/// <summary>
		/// Binds by position: the five ? markers take, left to right, PinPolicy, ProvType, PCModel,
		/// PCfName and then the PCIndex of the WHERE clause, so UpdatePCdata must add its
		/// parameters in exactly that order. OTPSeed, OTPStep and OTPCount are not in the SET list
		/// and keep their values.
		/// </summary>
		static string schema_updatePCdata = "UPDATE [Items] SET [PinPolicy] = ?,[ProvType] = ?,[PCModel] = ?,[PCfName] = ? WHERE [PCIndex] = ?;";
		/// <summary>
		/// Positional query for RetrievePCdata; its single ? marker is the PCIndex to match, and
		/// the reader then takes columns by name rather than by position.
		/// </summary>
		static string schema_queryPCdata = "SELECT [PCIndex],[PinPolicy],[ProvType],[PCModel],[PCfName],[PCIndex] from [Items] WHERE [PCIndex] = ?;";
		static string schema_version = "PRAGMA user_version = " + DDPM1_5_DBschema + ";";

        // public constructor (defaults)
        public SecureDatabaseAccess()
        {
        }

        // Create a DB file at this location (Android API - Data folder)
		// If DDPMA_DatabaseFilePath already exists, will DELETE and REBUILD empty DB.
        public static bool InitializeDatabase ()
		{
			bool returnstatus = false;
			string dbpath = DDPMA_DatabaseFilePath;
			bool dbpath_exists = System.IO.File.Exists(dbpath);
			byte[] dbKey;
			bool dbkey_ret = false;

			// The key-protection instance supplies the key and the security level; the app
			// singleton only receives an error code in the catch blocks.
			DBKeyProt dbKeyProt = DBKeyProt.Instance();
			SeltaRenSingleton appData = SeltaRenSingleton.Instance;

			Console.WriteLine ("WE ARE INITIALIZING THE DATABASE NOW !!");

			// A failed delete returns false at once, before any key is fetched; DeleteSecureDb has
			// already set GeneralDbDeleteError.
			if (dbpath_exists == true)
				if (DeleteSecureDb() == false)
					return false;

			// Runs before the file connection below is created, so the default iteration count set
			// there is in force when that connection opens and creates the file.
			Modify_kdf_iter();

			// The connection string names only the file; the key is supplied separately through
			// SetPassword below.
			using (var connection = new SqliteConnection (String.Format ("Data Source=" + dbpath)))
			{

				try
				{
					// The boolean from GetDBKey only chooses which log line is written; whether
					// the method continues is decided by the null and length check below, so a
					// false return with a usable key still proceeds.
					dbkey_ret = dbKeyProt.GetDBKey(out dbKey);
					// The security level is read only for the log here; it does not change which
					// key is used or whether the method continues.
					SecurityLevel secLevel = dbKeyProt.GetCurrentSecurity();
					Console.WriteLine("InitializeDatabase: INIT ****** dbKeyProt.GetCurrentSecurity():");
					Console.WriteLine(Convert.ToString(secLevel));

                    if (dbkey_ret == true)
                    {
                        Console.WriteLine("InitializeDatabase: dbKeyProt.GetDBKey(): ");
                        Console.WriteLine("dbKey size:"+Convert.ToString(dbKey.Length));}
                    else
                    {
                        Console.WriteLine("InitializeDatabase: Could not dbKeyProt.GetDBKey()");
                    }

                    // A missing key or one under 32 bytes becomes a NullReferenceException so the
                    // first catch reports OOBEexceptionInvalidDBkey; for example a 16-byte key
                    // stops here before the file is opened. Any other NullReferenceException
                    // raised in this try block reaches the same catch.
                    if (dbKey == null || dbKey.Length < 32)
                        throw new System.NullReferenceException("***** INVALID DBKEY");

                    // The key has to be in place before Open, so the new file is created encrypted
                    // with it.
                    connection.SetPassword (dbKey);
                    connection.Open ();
          		
					using (SqliteCommand command = connection.CreateCommand ())
					{   
						// One command object runs both statements in turn; the table is created
						// before the version stamp, so a file this method stamps with 1 also has
						// the Items table.
						command.CommandText = schema_create;
						command.ExecuteNonQuery ();

						command.CommandText = schema_version;
						command.ExecuteNonQuery ();
					}

					returnstatus = SetSkipBackup ();
				}

                catch (System.NullReferenceException)
                {
                    Console.WriteLine("****** InitializeDatabase: dbKey invalid.  Returned failure. ");
                    appData.AppGlobalError = ErrorCodes.OOBEexceptionInvalidDBkey;
                }

                catch
                {
                    // Any other failure, such as an SQL error or a file that cannot be created, is
                    // reported as OOBEdbException and the method returns false.
                    Console.WriteLine("****** InitializeDatabase: general ERROR.  Returned failure.");
                    appData.AppGlobalError = ErrorCodes.OOBEdbException;
                }

                finally
                {
					if (connection != null)
						connection.Dispose (); 
                	connection.Close();
				}
			}

			return returnstatus;
		}


		public static bool SetSkipBackup ()
		{
			bool returnstatus = true;

			return returnstatus;

		}

		/// 
		/// Writes the OTP seed and PC data; creates the table first if the DB file does not exist.
		/// 
		public static bool EnrollNewPCdata ( PcRecord pcRecord, int recordIndex )
		{
			// Picks its path by whether the file exists when the method starts: a missing file
			// gets the table, the first row and the version stamp on one connection, while an
			// existing file only gets the INSERT. It returns true only after the INSERT ran
			// without error.
			bool returnstatus = false;
			string dbpath = DDPMA_DatabaseFilePath;
			bool dbpath_exists = System.IO.File.Exists(dbpath);
			byte[] dbKey;
			bool dbkey_ret = false;

			DBKeyProt dbKeyProt = DBKeyProt.Instance();
			SeltaRenSingleton appData = SeltaRenSingleton.Instance;

			// Called once here for both branches, before either connection is created.
			Modify_kdf_iter();

			// Seed file does NOT already exist 
			if ( dbpath_exists == false )
			{
				using (var connection = new SqliteConnection (String.Format ("Data Source=" + dbpath)))
				{

					try
					{
						dbkey_ret = dbKeyProt.GetDBKey(out dbKey);
						SecurityLevel secLevel = dbKeyProt.GetCurrentSecurity();
						Console.WriteLine("EnrollNewPCdata: ****** dbKeyProt.GetCurrentSecurity(): ");
						Console.WriteLine(Convert.ToString(secLevel));

						if (dbkey_ret == true)
	                    {
	                        Console.WriteLine("EnrollNewPCdata: dbKeyProt.GetDBKey(): ");
	                        Console.WriteLine("dbKey size:"+Convert.ToString(dbKey.Length));}
	                    else
	                    {
	                        Console.WriteLine("EnrollNewPCdata: Could not dbKeyProt.GetDBKey()");
	                    }

	                    if (dbKey == null || dbKey.Length < 32)
	                        throw new System.NullReferenceException("***** INVALID DBKEY");

	                    connection.SetPassword (dbKey);
						connection.Open();

						using (SqliteCommand command = connection.CreateCommand ())
						{
							// The caller's recordIndex is overwritten, so the first record of a
							// new file has PCIndex 1 whatever value was passed; the caller does
							// not see this change because the parameter is passed by value.
							recordIndex = 1;	// For simplicity, always start with 1.

							// Order matters on a new file: the table must exist before the INSERT,
							// and the version stamp comes after the row, so a file stamped here
							// also holds its first record.
							command.CommandText = schema_create;
							command.ExecuteNonQuery ();

							command.CommandText = schema_insert;

							// OtpSeedArray goes into the OTPSeed BLOB column, from which
							// ProcessOTPdata later copies 20 bytes back out.
							command.Parameters.Add(new SqliteParameter("@seed",pcRecord.OtpSeedArray));
							command.Parameters.Add(new SqliteParameter("@step",pcRecord.OtpStep));
							command.Parameters.Add(new SqliteParameter("@count",pcRecord.OtpCounter));
							command.Parameters.Add(new SqliteParameter("@length",pcRecord.OtpLen));
							command.Parameters.Add(new SqliteParameter("@pinpolicy",pcRecord.PinPolicy));
							command.Parameters.Add(new SqliteParameter("@provtype",pcRecord.ProvType));
							command.Parameters.Add(new SqliteParameter("@model",pcRecord.PcModelName));
							command.Parameters.Add(new SqliteParameter("@pcfname",pcRecord.PCfriendlyName));
							command.Parameters.Add(new SqliteParameter("@pcindex",recordIndex));

							command.ExecuteNonQuery ();

							command.CommandText = schema_version;
							command.ExecuteNonQuery ();
						}

						connection.Close();

						returnstatus = true;
					}

	                catch (System.NullReferenceException)
	                {
	                    Console.WriteLine("****** EnrollNewPCdata: dbKey invalid.  Returned failure. ");
	                    appData.AppGlobalError = ErrorCodes.EnrollExceptionInvalidDBkey;
	                }

	                catch
	                {
	                    Console.WriteLine("****** EnrollNewPCdata: general ERROR.  Returned failure.");
	                    appData.AppGlobalError = ErrorCodes.EnrollDbException;
	                }

	                finally
	                {
						if (connection != null)
							connection.Dispose (); 
	                	connection.Close();
					}
				}
			} 
			// DB already exists
			else 
			{
				using (var connection = new SqliteConnection (String.Format ("Data Source=" + dbpath)))
				{

					try
					{
						dbkey_ret = dbKeyProt.GetDBKey(out dbKey);
						SecurityLevel secLevel = dbKeyProt.GetCurrentSecurity();
						Console.WriteLine("EnrollNewPCdata: ****** dbKeyProt.GetCurrentSecurity(): ");
						Console.WriteLine(Convert.ToString(secLevel));

						if (dbkey_ret == true)
	                    {
	                        Console.WriteLine("EnrollNewPCdata: dbKeyProt.GetDBKey(): ");
	                        Console.WriteLine("dbKey size:"+Convert.ToString(dbKey.Length));}
	                    else
	                    {
	                        Console.WriteLine("EnrollNewPCdata: Could not dbKeyProt.GetDBKey()");
	                    }

	                    if (dbKey == null || dbKey.Length < 32)
	                        throw new System.NullReferenceException("***** INVALID DBKEY");

						// On an existing file this key must match the one the file was created
						// with; with a different key the first statement fails and the general
						// catch reports EnrollDbException.
						connection.SetPassword (dbKey);
						connection.Open();

						using (SqliteCommand command = connection.CreateCommand ())
						{   
							// Only the INSERT runs here; the table and version stamp come from the
							// earlier creation, so a file without the Items table makes this
							// statement fail and the method return false.
							command.CommandText = schema_insert;

							command.Parameters.Add(new SqliteParameter("@seed",pcRecord.OtpSeedArray));
							command.Parameters.Add(new SqliteParameter("@step",pcRecord.OtpStep));
							command.Parameters.Add(new SqliteParameter("@count",pcRecord.OtpCounter));
							command.Parameters.Add(new SqliteParameter("@length",pcRecord.OtpLen));
							
							command.Parameters.Add(new SqliteParameter("@pinpolicy",pcRecord.PinPolicy));
							command.Parameters.Add(new SqliteParameter("@provtype",pcRecord.ProvType));
							command.Parameters.Add(new SqliteParameter("@model",pcRecord.PcModelName));
							command.Parameters.Add(new SqliteParameter("@pcfname",pcRecord.PCfriendlyName));
							// recordIndex is used as given. If a row with that PCIndex already
							// exists, the primary-key constraint rejects the INSERT, the general
							// catch sets EnrollDbException and nothing is written; for example,
							// enrolling index 1 into a file made by the new-file branch fails.
							command.Parameters.Add(new SqliteParameter("@pcindex",recordIndex));
							command.Parameters.Add(new SqliteParameter(System.Data.DbType.Int32,  recordIndex));

							command.ExecuteNonQuery ();

						}

						connection.Close();

						returnstatus = true;
					}

	                catch (System.NullReferenceException)
	                {
	                    Console.WriteLine("****** EnrollNewPCdata: dbKey invalid.  Returned failure. ");
	                    appData.AppGlobalError = ErrorCodes.EnrollExceptionInvalidDBkey;
	                }

	                catch
	                {
	                    Console.WriteLine("****** EnrollNewPCdata: general ERROR.  Returned failure.");
	                    appData.AppGlobalError = ErrorCodes.EnrollDbException;
	                }

	                finally
	                {
						if (connection != null)
							connection.Dispose (); 
	                	connection.Close();
					}
				}
			}
			return returnstatus;
		 }


		/// <summary>
		/// Overwrites only the PC descriptive fields of the row at pcInfo.RecordIndex; seed and counter
		/// are untouched. A missing index changes zero rows and still returns true.
		/// </summary>
		public static bool UpdatePCdata ( UserPcInfo pcInfo )
		{
			bool returnstatus = false;
			string dbpath = DDPMA_DatabaseFilePath;
			bool dbpath_exists = System.IO.File.Exists(dbpath);
			byte[] dbKey;
			bool dbkey_ret = false;

			DBKeyProt dbKeyProt = DBKeyProt.Instance();
			SeltaRenSingleton appData = SeltaRenSingleton.Instance;

			// With no file, neither the KDF call nor the key fetch happens; only GeneralDbNoExist
			// is set and false returned.
			if ( dbpath_exists == true )
			{
				Modify_kdf_iter();
				
				using (var connection = new SqliteConnection (String.Format ("Data Source=" + dbpath)))
				{

					try
					{
						dbkey_ret = dbKeyProt.GetDBKey(out dbKey);
						SecurityLevel secLevel = dbKeyProt.GetCurrentSecurity();
						Console.WriteLine("UpdatePCdata: ****** dbKeyProt.GetCurrentSecurity(): ");
						Console.WriteLine(Convert.ToString(secLevel));

						if (dbkey_ret == true)
	                    {
	                        Console.WriteLine("UpdatePCdata: dbKeyProt.GetDBKey(): ");
	                        Console.WriteLine("dbKey size:"+Convert.ToString(dbKey.Length));}
	                    else
	                    {
	                        Console.WriteLine("UpdatePCdata: Could not dbKeyProt.GetDBKey()");
	                    }

	                    if (dbKey == null || dbKey.Length < 32)
	                        throw new System.NullReferenceException("***** INVALID DBKEY");

						connection.SetPassword (dbKey);
						connection.Open();

						using (SqliteCommand command = connection.CreateCommand ())
						{   
							command.CommandText = schema_updatePCdata;

							// Added in the order of the ? markers in schema_updatePCdata.
							// PinPolicy is passed as a Boolean, and RetrievePCdata treats a stored
							// 1 as true and any other value as false.
							command.Parameters.Add(new SqliteParameter(System.Data.DbType.Boolean, pcInfo.PinPolicy));
							command.Parameters.Add(new SqliteParameter(System.Data.DbType.Int32, pcInfo.ProvType));
							command.Parameters.Add(new SqliteParameter(System.Data.DbType.String, pcInfo.PcModelName));
							command.Parameters.Add(new SqliteParameter(System.Data.DbType.String, pcInfo.PCfriendlyName));
							// RecordIndex is added last because it fills the WHERE marker; moving
							// it earlier would write the index into a data column and match a
							// different row.
							command.Parameters.Add(new SqliteParameter(System.Data.DbType.Int32,  pcInfo.RecordIndex));

							command.ExecuteNonQuery ();

						}

						connection.Close();
	
						returnstatus = true;
					}

	                catch (System.NullReferenceException)
	                {
	                    Console.WriteLine("****** UpdatePCdata: dbKey invalid.  Returned failure. ");
	                    appData.AppGlobalError = ErrorCodes.GeneralExceptionInvalidDBkey;
	                }

	                catch
	                {
	                    Console.WriteLine("****** UpdatePCdata: general ERROR.  Returned failure.");
	                    appData.AppGlobalError = ErrorCodes.GeneralDbExceptionNormalOp;
	                }

	                finally
	                {
						if (connection != null)
							connection.Dispose (); 
	                	connection.Close();
					}
				}
			} 
			else 
			{
				appData.AppGlobalError = ErrorCodes.GeneralDbNoExist;
			}

			return returnstatus;

		}


		/// <summary>
		/// pcInfo is always non-null on return, but holds default values unless the method returns
		/// true.
		/// </summary>
		public static bool RetrievePCdata( int recordIndex, out UserPcInfo pcInfo)
		{
			bool returnstatus = false;
			pcInfo = new UserPcInfo ();

			string dbpath = DDPMA_DatabaseFilePath;
			bool dbpath_exists = System.IO.File.Exists(dbpath);
			byte[] dbKey;
			bool dbkey_ret = false;

			DBKeyProt dbKeyProt = DBKeyProt.Instance();
			SeltaRenSingleton appData = SeltaRenSingleton.Instance;

			if ( dbpath_exists == true )
			{
				Modify_kdf_iter();

				using (var connection = new SqliteConnection (String.Format ("Data Source=" + dbpath)))
				{

					try
					{
						dbkey_ret = dbKeyProt.GetDBKey(out dbKey);
						SecurityLevel secLevel = dbKeyProt.GetCurrentSecurity();
						Console.WriteLine("RetrievePCdata: ****** dbKeyProt.GetCurrentSecurity(): ");
						Console.WriteLine(Convert.ToString(secLevel));

						if (dbkey_ret == true)
	                    {
	                        Console.WriteLine("RetrievePCdata: dbKeyProt.GetDBKey(): ");
	                        Console.WriteLine("dbKey size:"+Convert.ToString(dbKey.Length));}
	                    else
	                    {
	                        Console.WriteLine("RetrievePCdata: Could not dbKeyProt.GetDBKey()");
	                    }

	                    if (dbKey == null || dbKey.Length < 32)
	                        throw new System.NullReferenceException("***** INVALID DBKEY");

						connection.SetPassword (dbKey);
						connection.Open();

						using (SqliteCommand command = connection.CreateCommand ())
						{

							command.CommandText = schema_queryPCdata;
							command.Parameters.Add(new SqliteParameter(System.Data.DbType.Int32,  recordIndex));

							command.ExecuteNonQuery ();

							using (SqliteDataReader r = command.ExecuteReader()) 
							{
								// Only the first row is read; PCIndex is the primary key, so at
								// most one row can match.
								r.Read ();
								
								// Get all the PC data from DB First*
								pcInfo.RecordIndex = Convert.ToInt32(r["PCIndex"]);
								// Worked case: a stored PinPolicy of 1 gives true, while 0, 2 or
								// any other integer gives false.
								pcInfo.PinPolicy = Convert.ToInt32(r["PinPolicy"]) == 1 ? true : false;
								pcInfo.ProvType = Convert.ToInt32(r["ProvType"]);
								// ToString on a NULL column yields an empty string, so these two
								// fields come back empty rather than null.
								pcInfo.PcModelName = r["PCModel"].ToString();
								pcInfo.PCfriendlyName = r["PCfName"].ToString();

							}
						}

						connection.Close();

						returnstatus = true;
					}

	                catch (System.NullReferenceException)
	                {
	                    Console.WriteLine("****** RetrievePCdata: dbKey invalid.  Returned failure. ");
	                    appData.AppGlobalError = ErrorCodes.GeneralExceptionInvalidDBkey;
	                }

	                catch
	                {
	                    Console.WriteLine("****** RetrievePCdata: general ERROR.  Returned failure.");
	                    appData.AppGlobalError = ErrorCodes.GeneralDbExceptionNormalOp;
	                }

	                finally
	                {
						if (connection != null)
							connection.Dispose (); 
	                	connection.Close();
					}
				}
			} 
			else 
			{
				appData.AppGlobalError = ErrorCodes.GeneralDbNoExist;
			}

			return returnstatus;

		}


		/// <summary>
		/// Reads the seed, step, counter and length for one record, advances the counter by the
		/// step, and writes it back. otpInfo carries the already advanced counter. Example: a stored
		/// count of 10 with step 1 returns OtpCounter 11 and stores 11.
		/// </summary>
		public static bool ProcessOTPdata( int recordIndex, out UserOtpInfo otpInfo)
		{
			bool returnstatus = false;
			// The read and the counter write are two separate statements on the same connection;
			// the stored counter changes only after the SELECT and the addition have both
			// succeeded.
			string schema_updateCounter = "UPDATE [Items] SET [OTPCount] = ? WHERE [PCIndex] = ?;";
			string schema_queryOTPdata = "SELECT [PCIndex],[OTPSeed],[OTPStep],[OTPCount],[OTPLen] from [Items] WHERE [PCIndex] = ?;";
			otpInfo = new UserOtpInfo ();

			string dbpath = DDPMA_DatabaseFilePath;
			bool dbpath_exists = System.IO.File.Exists(dbpath);
			byte[] dbKey;
			bool dbkey_ret = false;

			DBKeyProt dbKeyProt = DBKeyProt.Instance();
			SeltaRenSingleton appData = SeltaRenSingleton.Instance;

			if ( dbpath_exists == true )
			{
				Modify_kdf_iter();

				using (var connection = new SqliteConnection (String.Format ("Data Source=" + dbpath)))
				{

					try
					{
						dbkey_ret = dbKeyProt.GetDBKey(out dbKey);
						SecurityLevel secLevel = dbKeyProt.GetCurrentSecurity();
						Console.WriteLine("ProcessOTPdata: ****** dbKeyProt.GetCurrentSecurity(): ");
						Console.WriteLine(Convert.ToString(secLevel));

						if (dbkey_ret == true)
	                    {
	                        Console.WriteLine("ProcessOTPdata: dbKeyProt.GetDBKey(): ");
	                        Console.WriteLine("dbKey size:"+Convert.ToString(dbKey.Length));}
	                    else
	                    {
	                        Console.WriteLine("ProcessOTPdata: Could not dbKeyProt.GetDBKey()");
	                    }

	                    if (dbKey == null || dbKey.Length < 32)
	                        throw new System.NullReferenceException("***** INVALID DBKEY");

						connection.SetPassword (dbKey);
						connection.Open();

						using (SqliteCommand command = connection.CreateCommand ())
						{

							command.CommandText = schema_queryOTPdata;
							command.Parameters.Add(new SqliteParameter(System.Data.DbType.Int32,  recordIndex));

							command.ExecuteNonQuery ();

							// Query for Seed, we want Step/Count and update
							using (SqliteDataReader r = command.ExecuteReader()) 
							{
								// PCIndex is the primary key, so at most one row can match and
								// reading the first is enough.
								r.Read ();
								// Copies 20 bytes of seed into otpInfo.OtpSeedArray, so that array must
								// already exist with at least 20 elements.
								r.GetBytes(r.GetOrdinal("OTPSeed"),0,otpInfo.OtpSeedArray,0,20);
								// OTPStep is read with GetByte, so the step added to the counter
								// is a single byte value in the range 0 to 255.
								otpInfo.OtpStep = r.GetByte(r.GetOrdinal("OTPStep"));
								otpInfo.OtpCounter = Convert.ToInt32(r["OTPCount"]);
								otpInfo.OtpLen = Convert.ToInt32(r["OTPLen"]);

							}
						}
		
						// The addition happens in memory after the reader is disposed and before
						// the UPDATE. If the UPDATE then throws, the method returns false while
						// otpInfo already holds the advanced counter and the stored value is
						// unchanged. Example: count 41 with step 2 gives 43.
						otpInfo.OtpCounter = otpInfo.OtpCounter + otpInfo.OtpStep;

						using (SqliteCommand command = connection.CreateCommand ())
						{   

							command.CommandText = schema_updateCounter;

							// Added in marker order: the new counter for SET, then recordIndex for
							// WHERE.
							command.Parameters.Add(new SqliteParameter(System.Data.DbType.Int32,  otpInfo.OtpCounter));
							command.Parameters.Add(new SqliteParameter(System.Data.DbType.Int32,  recordIndex));

							command.ExecuteNonQuery ();

						}

						connection.Close();

						returnstatus = true;
					}

	                catch (System.NullReferenceException)
	                {
	                    Console.WriteLine("****** RetrieveOTPdata: dbKey invalid.  Returned failure. ");
	                    appData.AppGlobalError = ErrorCodes.GeneralExceptionInvalidDBkey;
	                }

	                catch
	                {
	                    Console.WriteLine("****** RetrieveOTPdata: general ERROR.  Returned failure.");
	                    appData.AppGlobalError = ErrorCodes.GeneralDbExceptionNormalOp;
	                }

	                finally
	                {
						if (connection != null)
							connection.Dispose (); 
	                	connection.Close();
					}
				}
			} 
			else 
			{
				appData.AppGlobalError = ErrorCodes.GeneralDbNoExist;
			}

			return returnstatus;

		}

		/// <summary>
		/// Removes the row whose PCIndex equals recordIndex. An index with no row deletes nothing
		/// and still returns true; a missing file returns false with GeneralDbNoExist without
		/// fetching the key.
		/// </summary>
		public static bool DeleteOneSecureRecord (int recordIndex)
		{
			string schema_delete = "DELETE FROM [Items] WHERE [PCIndex] = ?;";
			bool returnstatus = false;
			string dbpath = DDPMA_DatabaseFilePath;
			bool dbpath_exists = System.IO.File.Exists(dbpath);
			byte[] dbKey;
			bool dbkey_ret = false;

			DBKeyProt dbKeyProt = DBKeyProt.Instance();
			SeltaRenSingleton appData = SeltaRenSingleton.Instance;

			if ( dbpath_exists == true )
			{
				Modify_kdf_iter();

				using (var connection = new SqliteConnection (String.Format ("Data Source=" + dbpath)))
				{

					try
					{
						dbkey_ret = dbKeyProt.GetDBKey(out dbKey);
						SecurityLevel secLevel = dbKeyProt.GetCurrentSecurity();
						Console.WriteLine("DeleteOneSecureRecord: ****** dbKeyProt.GetCurrentSecurity(): ");
						Console.WriteLine(Convert.ToString(secLevel));

						if (dbkey_ret == true)
	                    {
	                        Console.WriteLine("DeleteOneSecureRecord: dbKeyProt.GetDBKey(): ");
	                        Console.WriteLine("dbKey size:"+Convert.ToString(dbKey.Length));}
	                    else
	                    {
	                        Console.WriteLine("DeleteOneSecureRecord: Could not dbKeyProt.GetDBKey()");
	                    }

	                    if (dbKey == null || dbKey.Length < 32)
	                        throw new System.NullReferenceException("***** INVALID DBKEY");

						connection.SetPassword (dbKey);
						connection.Open();

						// Simple Delete Statement passing in recordIndex as a matching parameter.
						using (SqliteCommand command = connection.CreateCommand ())
						{   
							command.CommandText = schema_delete;
							// recordIndex fills the single ? marker; since PCIndex is unique, at
							// most one row is removed.
							command.Parameters.Add(new SqliteParameter(System.Data.DbType.Int32,  recordIndex));
							command.ExecuteNonQuery ();
						}

						connection.Close();
						returnstatus = true;

					}

	                catch (System.NullReferenceException)
	                {
	                    Console.WriteLine("****** DeleteOneSecureRecord: dbKey invalid.  Returned failure. ");
	                    appData.AppGlobalError = ErrorCodes.GeneralExceptionInvalidDBkey;
	                }

	                catch
	                {
	                    Console.WriteLine("****** DeleteOneSecureRecord: general ERROR.  Returned failure.");
	                    appData.AppGlobalError = ErrorCodes.GeneralDbExceptionNormalOp;
	                }

	                finally
	                {
						if (connection != null)
							connection.Dispose (); 
	                	connection.Close();
					}
				}
			} 
			else 
			{
				appData.AppGlobalError = ErrorCodes.GeneralDbNoExist;
			}

			return returnstatus;
			
		}

		/// 
		/// Simply DELETES the file at DDPMA_DatabaseFilePath if it exists.
		public static bool DeleteSecureDb ()
		{
			// Returns true both when the file was deleted and when there was none; only an
			// exception from the existence check or the delete, such as a permission error, gives
			// false with GeneralDbDeleteError. No key is needed because the file is removed rather
			// than opened.
			bool returnstatus = false;
			SeltaRenSingleton appData = SeltaRenSingleton.Instance;
			string dbpath = DDPMA_DatabaseFilePath;

			try
			{
				bool dbpath_exists = System.IO.File.Exists(dbpath);

				if (dbpath_exists == true)
				{
					System.IO.File.Delete(dbpath);
				}

				returnstatus = true;
			}
			catch
			{
				Console.WriteLine("****** DeleteSecureDb: Issue deleting Database Returned failure. ");
				appData.AppGlobalError = ErrorCodes.GeneralDbDeleteError;
			}

			return returnstatus;
		}

		/// 
		/// This function DELETES ALL SEEDSm, does NOT simply does a  TRUNCATE of TABLE (supposedly faster)
		/// but rather issues a SqlCommand to DROP ALL of the TABLE including any constraint on it
		/// and then Recreate a clean table that can start all over.
		public static bool DeleteAllSecureRecords ()
		{
			// Afterwards the file holds an empty Items table at the current schema version, so any
			// PCIndex can be enrolled again. A missing file returns false with GeneralDbNoExist
			// without opening anything.
			string schema_delete_all = "DROP TABLE [Items]";
			bool returnstatus = false;
			string dbpath = DDPMA_DatabaseFilePath;
			bool dbpath_exists = System.IO.File.Exists(dbpath);
			byte[] dbKey;
			bool dbkey_ret = false;

			DBKeyProt dbKeyProt = DBKeyProt.Instance();
			SeltaRenSingleton appData = SeltaRenSingleton.Instance;

			if ( dbpath_exists == true )
			{
				Modify_kdf_iter();

				using (var connection = new SqliteConnection (String.Format ("Data Source=" + dbpath)))
				{

					try
					{
						dbkey_ret = dbKeyProt.GetDBKey(out dbKey);
						SecurityLevel secLevel = dbKeyProt.GetCurrentSecurity();
						Console.WriteLine("DeleteAllSecureRecords: ****** dbKeyProt.GetCurrentSecurity(): ");
						Console.WriteLine(Convert.ToString(secLevel));

						if (dbkey_ret == true)
	                    {
	                        Console.WriteLine("DeleteAllSecureRecords: dbKeyProt.GetDBKey(): ");
	                        Console.WriteLine("dbKey size:"+Convert.ToString(dbKey.Length));}
	                    else
	                    {
	                        Console.WriteLine("DeleteAllSecureRecords: Could not dbKeyProt.GetDBKey()");
	                    }

	                    if (dbKey == null || dbKey.Length < 32)
	                        throw new System.NullReferenceException("***** INVALID DBKEY");

						connection.SetPassword (dbKey);
						
						connection.Open();
          		
						using (SqliteCommand command = connection.CreateCommand ())
						{   
							// DROP TABLE has no IF EXISTS, so a file lacking the Items table fails
							// here before the CREATE runs and returns false with
							// GeneralDbException, the code this method sets instead of
							// GeneralDbExceptionNormalOp.
							command.CommandText = schema_delete_all;
							command.ExecuteNonQuery ();
							
							// Recreate a Table for next time.
							command.CommandText = schema_create;
							command.ExecuteNonQuery ();

							command.CommandText = schema_version;
							command.ExecuteNonQuery ();
						}
	
						connection.Close();
						
						returnstatus = true;

					}

	                catch (System.NullReferenceException)
	                {
	                    Console.WriteLine("****** DeleteAllSecureRecords: dbKey invalid.  Returned failure. ");
	                    appData.AppGlobalError = ErrorCodes.GeneralExceptionInvalidDBkey;
	                }

	                catch
	                {
	                    Console.WriteLine("****** DeleteAllSecureRecords: general ERROR.  Returned failure.");
	                    appData.AppGlobalError = ErrorCodes.GeneralDbException;
	                }

	                finally
	                {
						if (connection != null)
							connection.Dispose (); 
	                	connection.Close();
					}
				}
			} 
			else 
			{
				appData.AppGlobalError = ErrorCodes.GeneralDbNoExist;
			}

			return returnstatus;
		}


		/// <summary>
		/// Builds one PcCache per row holding its PCIndex and friendly name, in two passes: the
		/// first SELECT only counts rows so the array can be sized, and the second fills it.
		/// PcCacheInfo stays null when the file is missing or the key is rejected; after a failure
		/// that follows the allocation it is an array of the counted length with every entry
		/// cleared.
		/// </summary>
		public static bool RetrievePcCacheInfo(out PcCache[] PcCacheInfo)
		{

			bool returnstatus = false;
			int instanceNum = 0;
			int instanceCount = 0;

			PcCacheInfo = null;

			string schema_queryPCcount = "SELECT [PCIndex] from [Items]";
			string schema_queryPCConnRetrievalinfo = "SELECT [PCIndex],[PCfName] from [Items]";

			string dbpath = DDPMA_DatabaseFilePath;
			bool dbpath_exists = System.IO.File.Exists(dbpath);
			byte[] dbKey;
			bool dbkey_ret = false;

			DBKeyProt dbKeyProt = DBKeyProt.Instance();
			SeltaRenSingleton appData = SeltaRenSingleton.Instance;

			if ( dbpath_exists == true )
			{
				Modify_kdf_iter();

				using (var connection = new SqliteConnection (String.Format ("Data Source=" + dbpath)))
				{

					try
					{
						dbkey_ret = dbKeyProt.GetDBKey(out dbKey);
						SecurityLevel secLevel = dbKeyProt.GetCurrentSecurity();
						Console.WriteLine("RetrievePcCacheInfo: ****** dbKeyProt.GetCurrentSecurity(): ");
						Console.WriteLine(Convert.ToString(secLevel));

						if (dbkey_ret == true)
	                    {
	                        Console.WriteLine("RetrievePcCacheInfo: dbKeyProt.GetDBKey(): ");
	                        Console.WriteLine("dbKey size:"+Convert.ToString(dbKey.Length));}
	                    else
	                    {
	                        Console.WriteLine("RetrievePcCacheInfo: Could not dbKeyProt.GetDBKey()");
	                    }

	                    if (dbKey == null || dbKey.Length < 32)
	                        throw new System.NullReferenceException("***** INVALID DBKEY");

						connection.SetPassword (dbKey);
						connection.Open();

						using (SqliteCommand command = connection.CreateCommand ())
						{   

							// Query once for Count, so we can preallocate for real query
							command.CommandText = schema_queryPCcount;
				
							// Query for Count only
							using (SqliteDataReader r = command.ExecuteReader()) 
							{
								while (r.Read ())
								{
									instanceCount ++;
								}

								// allocate our output array
								PcCacheInfo = new PcCache[instanceCount];
							}

							// Now query with the real results that match
							command.CommandText = schema_queryPCConnRetrievalinfo;

							// Query for all entires
							using (SqliteDataReader r = command.ExecuteReader()) 
							{

								// The instanceNum < instanceCount guard keeps writes inside the
								// array if the second query yields more rows than were counted; if
								// it yields fewer, the trailing entries stay null. Example: three
								// rows counted gives an array of three, filled at positions 0, 1
								// and 2.
								while ((r.Read () == true) && (instanceNum < instanceCount))
								{
									PcCacheInfo[instanceNum] = new PcCache();
									
									PcCacheInfo[instanceNum].RecIdx = Convert.ToInt32(r["PCIndex"]);
									// Convert.ToString turns a NULL friendly name into an empty
									// string, matching what the ToString calls elsewhere produce.
									PcCacheInfo[instanceNum].PcFriendlyName = Convert.ToString(r["PCfName"]);

									instanceNum++;
								}

							}
						}

						connection.Close();

						returnstatus = true;
					}

	                catch (System.NullReferenceException)
	                {
	                    Console.WriteLine("****** RetrievePcCacheInfo: dbKey invalid.  Returned failure. ");
	                    // Clearing sets each slot to null but keeps the array, so the caller gets
	                    // a non-null array of the counted length together with the false result.
	                    if (PcCacheInfo != null)
	                        Array.Clear(PcCacheInfo,0,PcCacheInfo.Length);
	                    appData.AppGlobalError = ErrorCodes.GeneralExceptionInvalidDBkey;
	                }

	                catch
	                {
	                    Console.WriteLine("****** RetrievePcCacheInfo: general ERROR.  Returned failure.");
	                    if (PcCacheInfo != null)
	                        Array.Clear(PcCacheInfo,0,PcCacheInfo.Length);
	                    appData.AppGlobalError = ErrorCodes.GeneralDbExceptionNormalOp;
	                }

	                finally
	                {
						if (connection != null)
							connection.Dispose (); 
	                	connection.Close();
					}
				}
			} 
			else 
			{
				appData.AppGlobalError = ErrorCodes.GeneralDbNoExist;
			}

			return returnstatus;
		}

		/// <summary>
		/// Same count-then-fill shape as RetrievePcCacheInfo, but keeps only the friendly names, in
		/// the order the second query returns rows; the PCIndex column it also selects is not read.
		/// Two rows give an array of two names.
		/// </summary>
		public static bool RetriveAllPcFriendlyNames(out String[] validPcNames)
		{

			bool returnstatus = false;
			int instanceNum = 0;
			int instanceCount = 0;

			validPcNames = null;

			string schema_queryPCcount = "SELECT [PCIndex] from [Items]";
			string schema_queryPCConnRetrievalinfo = "SELECT [PCIndex],[PCfName] from [Items]";

			string dbpath = DDPMA_DatabaseFilePath;
			bool dbpath_exists = System.IO.File.Exists(dbpath);
			byte[] dbKey;
			bool dbkey_ret = false;

			DBKeyProt dbKeyProt = DBKeyProt.Instance();
			SeltaRenSingleton appData = SeltaRenSingleton.Instance;

			if ( dbpath_exists == true )
			{
				Modify_kdf_iter();

				using (var connection = new SqliteConnection (String.Format ("Data Source=" + dbpath)))
				{

					try
					{
						dbkey_ret = dbKeyProt.GetDBKey(out dbKey);
						SecurityLevel secLevel = dbKeyProt.GetCurrentSecurity();
						Console.WriteLine("RetriveAllPcFriendlyNames: ****** dbKeyProt.GetCurrentSecurity(): ");
						Console.WriteLine(Convert.ToString(secLevel));

						if (dbkey_ret == true)
						{
							Console.WriteLine("RetriveAllPcFriendlyNames: dbKeyProt.GetDBKey(): ");
							Console.WriteLine("dbKey size:"+Convert.ToString(dbKey.Length));
						}
						else
						{
							Console.WriteLine("RetriveAllPcFriendlyNames: Could not dbKeyProt.GetDBKey()");
						}

						if (dbKey == null || dbKey.Length < 32)
							throw new System.NullReferenceException("***** INVALID DBKEY");

						connection.SetPassword (dbKey);
						connection.Open();

						using (SqliteCommand command = connection.CreateCommand ())
						{   

							// Query once for Count, so we can preallocate for real query
							command.CommandText = schema_queryPCcount;
							// Query for Count only
							using (SqliteDataReader r = command.ExecuteReader()) 
							{
								while (r.Read ())
								{
									instanceCount ++;
								}

								// allocate our output array
								validPcNames = new string[instanceCount];
							}

							// Now query with the real results that match
							command.CommandText = schema_queryPCConnRetrievalinfo;

							// Query for all entires
							using (SqliteDataReader r = command.ExecuteReader()) 
							{

								while ((r.Read () == true) && (instanceNum < instanceCount))
								{
									// ToString on a NULL PCfName yields an empty string, so filled
									// slots are never null; only slots past the rows actually read
									// stay null.
									validPcNames[instanceNum] = r["PCfName"].ToString();

									instanceNum++;
								}

							}
						}

						connection.Close();

						returnstatus = true;
					}

					catch (System.NullReferenceException)
					{
						Console.WriteLine("****** RetriveAllPcFriendlyNames: dbKey invalid.  Returned failure. ");
						// As in RetrievePcCacheInfo, a failure after the allocation leaves a
						// non-null array of nulls, while a missing file or a rejected key leaves
						// validPcNames null.
						if (validPcNames != null)
							Array.Clear(validPcNames,0,validPcNames.Length);
						appData.AppGlobalError = ErrorCodes.GeneralExceptionInvalidDBkey;
					}

					catch
					{
						Console.WriteLine("****** RetriveAllPcFriendlyNames: general ERROR.  Returned failure.");
						if (validPcNames != null)
							Array.Clear(validPcNames,0,validPcNames.Length);
						appData.AppGlobalError = ErrorCodes.GeneralDbExceptionNormalOp;
					}

					finally
					{
						if (connection != null)
							connection.Dispose (); 
						connection.Close();
					}
				}
			} 
			else 
			{
				appData.AppGlobalError = ErrorCodes.GeneralDbNoExist;
			}

			return returnstatus;
		}

		

		/// <summary>
		/// Succeeds only when RetrieveDBversion returns exactly DDPM1_5_DBschema. A missing or
		/// unstamped file (0), a read failure (-1) and any other version all fail the same way with
		/// GeneralDbSchemaVersionError, so the error code alone does not tell them apart. A file
		/// stamped by InitializeDatabase reads 1 and passes.
		/// </summary>
		public static bool CheckCurrentDBversion()
		{

			bool returnstatus = false;
			SeltaRenSingleton appData = SeltaRenSingleton.Instance;
			int db_version = RetrieveDBversion();
			
			Console.WriteLine (String.Format("Existing DATABASE version: {0}",db_version));
		
			if (db_version == DDPM1_5_DBschema) 
			{
				returnstatus = true;
			}
			else
			{
				appData.AppGlobalError = ErrorCodes.GeneralDbSchemaVersionError;
				returnstatus = false;
			}

			return returnstatus;

		}

		/// <summary>
		/// Returns the user_version stored in the file, or -1 when the key is rejected or any
		/// statement fails. Unlike the other operations it leaves AppGlobalError untouched, which
		/// is why CheckCurrentDBversion sets the error itself.
		/// </summary>
		public static int RetrieveDBversion()
		{
			int DDPMA_dbversion = 0;

			string dbpath = DDPMA_DatabaseFilePath;
			bool dbpath_exists = System.IO.File.Exists(dbpath);
			byte[] dbKey;
			bool dbkey_ret = false;

			DBKeyProt dbKeyProt = DBKeyProt.Instance();

			if ( dbpath_exists == true )
			{

				Modify_kdf_iter();
				using (var connection = new SqliteConnection (String.Format ("Data Source=" + dbpath)))
				{
					
					try
					{
						dbkey_ret = dbKeyProt.GetDBKey(out dbKey);
						SecurityLevel secLevel = dbKeyProt.GetCurrentSecurity();
						Console.WriteLine("RetrieveDBversion: ****** dbKeyProt.GetCurrentSecurity(): ");
						Console.WriteLine(Convert.ToString(secLevel));

						if (dbkey_ret == true)
	                    {
	                        Console.WriteLine("RetrieveDBversion: dbKeyProt.GetDBKey(): ");
	                        Console.WriteLine("dbKey size:"+Convert.ToString(dbKey.Length));}
	                    else
	                    {
	                        Console.WriteLine("RetrieveDBversion: Could not dbKeyProt.GetDBKey()");
	                    }

	                    if (dbKey == null || dbKey.Length < 32)
	                        throw new System.NullReferenceException("***** INVALID DBKEY");

	                    connection.SetPassword (dbKey);
						connection.Open();

						using (SqliteCommand command = connection.CreateCommand ())
						{   
							command.CommandText = "PRAGMA user_version;";

							object obdbv = command.ExecuteScalar();
							DDPMA_dbversion = Convert.ToInt32((long)obdbv);
						}

						connection.Close();

					}

	                catch (System.NullReferenceException)
	                {
	                    Console.WriteLine("****** RetrieveDBversion: dbKey invalid.  Returned failure. ");
	                    DDPMA_dbversion = -1;
	                }

	                catch
	                {
	                    Console.WriteLine("****** RetrieveDBversion: general ERROR.  Returned failure.");
	                    DDPMA_dbversion = -1;
	                }

	                finally
	                {
						if (connection != null)
							connection.Dispose (); 
	                	connection.Close();
					}

				}
			} 
			else 
			{
				// A missing file reports 0, the same value SQLite gives a file that was never
				// stamped, so callers see both cases alike.
				DDPMA_dbversion = 0;
			}
				
			return DDPMA_dbversion;
		}

		public static bool UpdateDBschema(int db_version)
		{
			bool returnstatus = true;

			return returnstatus;

		}

		public static void Modify_kdf_iter ()
		{
			byte[] dbKey;
			bool status;

			DBKeyProt dbKeyProt = DBKeyProt.Instance();

			SecurityLevel currSecurity = dbKeyProt.GetCurrentSecurity();
			var connection = new SqliteConnection ("Data Source=:memory:;");
				
			try
			{
				status = dbKeyProt.GetDBKey(out dbKey);

				SeltaRenSingleton appData = SeltaRenSingleton.Instance;
				// The keystore flag is raised only when all four hold: phone-level security, an OS
				// version at or above the app's cutoff, a failed key fetch, and a last error of
				// ErrPhoneKeyStoreEmpty. The same empty-keystore error below the cutoff leaves it
				// unchanged, and this method only sets the flag, never clears it.
				if ((currSecurity == SecurityLevel.SecLevelPhone) 
					&& (dbKeyProt.GetOSVersion() >= appData.AndroidCutOffVersion)
					&& (!status)
					&& (dbKeyProt.GetLastErrorCode()==ErrorCode.ErrPhoneKeyStoreEmpty))
				{
					appData.AndroidKeystoreError = true;
				}

				Console.WriteLine("Modify_kdf_iter: ****** dbKeyProt.GetCurrentSecurity(): " + Convert.ToString(currSecurity));

				if (status == true)
				{
					Console.WriteLine("Modify_kdf_iter: dbKeyProt.GetDBKey(): ");
					Console.WriteLine("dbKey size:"+Convert.ToString(dbKey.Length));}
				else
				{
					Console.WriteLine("Modify_kdf_iter: Could not dbKeyProt.GetDBKey()");
				}

				if (dbKey == null || dbKey.Length < 32)
					throw new System.NullReferenceException("***** INVALID DBKEY");
					                                       	
				connection.SetPassword(dbKey);
				connection.Open();
				using (SqliteCommand command = connection.CreateCommand ())
				{   
					// cipher_default_kdf_iter sets a library-wide default rather than a property
					// of this in-memory connection, which is why running it on a connection that
					// is then closed still affects file connections opened afterwards.
					command.CommandText = "PRAGMA cipher_default_kdf_iter = 64;";
					command.ExecuteNonQuery ();
				}

				connection.Close();

			}

            catch (System.NullReferenceException)
            {
                Console.WriteLine("****** Modify_kdf_iter: dbKey invalid.  Returned failure. ");
            }

            catch
            {
                Console.WriteLine("****** Modify_kdf_iter: general ERROR.  Returned failure.");
            }

            finally
            {
				if (connection != null)
					connection.Dispose (); 
            	connection.Close();
			}
		}

		/// <summary>
		/// Recomputed on every read by joining the Personal special folder with the fixed name
		/// ddp-ma.db, so every method addresses the same file. The existence test only decides
		/// whether a log line is written; the path is returned whether or not the file exists.
		/// </summary>
		public static string DDPMA_DatabaseFilePath
		{
			get
			{
				var fileName = "ddp-ma.db";
				var path = fileName;
				var dir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
				path = System.IO.Path.Combine(dir, fileName);

				if (File.Exists (path)) 
				{
					Console.WriteLine ("DatabaseFilePath: {0} \nExists? {1}", path, File.Exists (path));
				}

				return path;

			}
		}

	}// End of Class


}
