/*
 * Wraps one asynchronous SQLite connection that keeps surveys, a device and account row, suppliers
 * and jobs on the device. The constructor blocks until all four tables exist, so every other
 * method can assume they are there. DBUpgrade then adds columns that the models do not declare, or
 * that an existing file lacks. Most writes catch and print any exception instead of passing it on,
 * so callers learn of a failure only through a return value where there is one (InsertSurvey,
 * DBMaintenance). Several queries select a single column, so the model objects they return have
 * only that field filled and the rest left at defaults.
 */
using System.Security.Cryptography;
using System.Text;
using SQLite;
using PelsaVo.Models;

namespace PelsaVo.Data
{
    public class surveyDatabase
    {
        /// <summary>
        /// Shared by every method; opened once in the constructor and, being readonly, never
        /// replaced.
        /// </summary>
        readonly SQLiteAsyncConnection database;

        public surveyDatabase(string dbPath)
        {
            database = new SQLiteAsyncConnection(dbPath);
            // Wait() holds the constructor until each table exists, so no caller can query a table
            // that is still being created; the four are created one after another in this order.
            database.CreateTableAsync<surveyModel>().Wait();
            database.CreateTableAsync<appModel>().Wait();
            database.CreateTableAsync<supplierModel>().Wait();
            database.CreateTableAsync<jobModel>().Wait();
         }

        /// <summary>
        /// Each block checks for one column by selecting it; SQLite raises an error for an unknown
        /// column, and the catch then adds that column, so running this again on an upgraded file
        /// changes nothing. The blocks run in sequence because each awaits before the next, but
        /// being async void the method itself cannot be awaited by its caller.
        /// </summary>
        public async void DBUpgrade()
        {
            // Check if there are updates to Database file
            try
            {
                // passwordResetCode has no property on appModel, so this column exists only
                // through this ALTER; subscription below covers a table created without that
                // column.
                await database.QueryAsync<appModel>("SELECT passwordResetCode FROM appModel");
            }
            catch (Exception)
            {
                await database.ExecuteAsync("ALTER TABLE appModel ADD passwordResetCode varchar(10)");
            }

            // v8.6.0
            try
            {
                await database.QueryAsync<appModel>("SELECT subscription FROM appModel");
            }
            catch (Exception)
            {
                await database.ExecuteAsync("ALTER TABLE appModel ADD subscription varchar(10)");
            }
            // v8.6.2
            try
            {
                await database.QueryAsync<supplierModel>("SELECT subscription FROM supplierModel");
            }
            catch (Exception)
            {
                await database.ExecuteAsync("ALTER TABLE supplierModel ADD subscription varchar(10)");
            }
        }

        /// <summary>
        /// Runs one of three support deletions chosen by a code matched case-insensitively through
        /// ToUpper; for example "dedb" becomes "DEDB" and clears all four tables. Returns "OK" once
        /// a matched code finishes, and "" for an unknown code, a null code (ToUpper throws inside
        /// the try) or any failed delete.
        /// </summary>
        public async Task<string> DBMaintenance(string supportCode)
        {
            string returnStatus = "";

            try
            {
                switch (supportCode.ToUpper())
                {
                    case "DAS":         // delete all internal device suppliers
                        await database.ExecuteAsync("DELETE FROM supplierModel");
                        returnStatus = "OK";
                        break;
                    case "DASVY":       // delete all surveys from the device.
                        await database.ExecuteAsync("DELETE FROM surveyModel");
                        returnStatus = "OK";
                        break;
                    // The four deletes are separate statements, so if a later one fails the tables
                    // already cleared stay empty and the method returns "".
                    case "DEDB":      // delete the contents of the device database tables
                        await database.ExecuteAsync("DELETE FROM surveyModel");
                        await database.ExecuteAsync("DELETE FROM appModel");
                        await database.ExecuteAsync("DELETE FROM supplierModel");
                        await database.ExecuteAsync("DELETE FROM jobModel");
                        returnStatus = "OK";
                        break;
                    default:    // no match of code ignore
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
            return returnStatus;
        }

        // ****************************
        // *
        // *	API Device Methods
        // *
        // ****************************
        // Set device ID against the device table
        public async void SetDeviceID(string serverDeviceID, string serverDeviceGUID, string userID, string userName)
        {
            try
            {
                // Adds a new row on every call rather than replacing one; appBorn is the local
                // time as text in yyyy-MM-dd HH:mm:ss form, and passwordResetCode starts as an
                // empty string.
                await database.ExecuteAsync("INSERT INTO appModel (deviceServerID, deviceGUID, userID, userName, appBorn, passwordResetCode) VALUES (?,?,?,?,?,?)", serverDeviceID, serverDeviceGUID, userID, userName, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"),"");
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
        }

        public async Task<List<appModel>> isDeviceSubscribed(string UserID)
        {
            // Only subscription is selected, so each returned appModel has that field set and the
            // rest at defaults; SQLite matches UserID to the userID column regardless of case, and
            // the list is empty when no row has this user ID.
            return (await database.QueryAsync<appModel>("SELECT subscription FROM appModel WHERE UserID = ?", UserID));
        }

        public async void UpdateDeviceID(string userID, string email, string password, string subscription)
        {
            try
            {
                // HashPassword draws a fresh random salt here, so storing the same password twice
                // gives different strings; PasswordMatches is what compares a typed password with
                // the stored one.
                await database.ExecuteAsync("UPDATE appModel SET email = ?, password = ?, subscription = ? WHERE UserID = ?", email, HashPassword(password), subscription, userID);
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
        }

        // The password is kept as a salted hash, "pbkdf2$salt$hash" in Base64, never as the text typed.
        public static string HashPassword(string password, byte[] salt = null)
        {
            // A 16-byte random salt is made only when none is passed; PasswordMatches passes the
            // stored salt so the same hash can be rebuilt.
            salt ??= RandomNumberGenerator.GetBytes(16);
            // PBKDF2 with SHA-256, 100000 iterations and a 32-byte result; Base64 never contains
            // '$', so the three parts split back cleanly.
            return "pbkdf2$" + Convert.ToBase64String(salt) + "$" + Convert.ToBase64String(Rfc2898DeriveBytes.Pbkdf2(password, salt, 100000, HashAlgorithmName.SHA256, 32));
        }

        // A password stored before it was hashed is still compared as the text it is.
        public static bool PasswordMatches(string password, string stored)
        {
            // A null stored value becomes "", which splits into one part and so takes the
            // plain-text comparison below.
            string[] parts = (stored ?? "").Split('$');
            // Anything that is not three $-separated parts starting with pbkdf2 counts as an
            // unhashed password and is compared directly.
            if (parts.Length != 3 || parts[0] != "pbkdf2")
                return password == stored;
            // Rebuilds the hash with the stored salt and compares the whole strings in fixed time;
            // FixedTimeEquals returns false when the lengths differ, and a salt that is not valid
            // Base64 makes FromBase64String throw out of this method.
            return CryptographicOperations.FixedTimeEquals(Encoding.UTF8.GetBytes(HashPassword(password, Convert.FromBase64String(parts[1]))), Encoding.UTF8.GetBytes(stored));
        }

        // Jobs
        // Update a job if exisits, otherwise insert.
        public async Task UpdateJob(string InstallerID, string JobID, string Name, string Address, string ProviderID, string MPRN, string MPAN1, string MPAN2, string AppointmentDate, string AppointmentTime, string Postcode)
        {
            try
            {
                // Matches on job_id, not on the local autoincrement id, so as long as all writes
                // go through here each job_id has at most one row.
                var list = await database.QueryAsync<jobModel>("SELECT * FROM jobModel WHERE job_id = ?", JobID);
                if (list.Count == 0)
                {
                    await database.ExecuteAsync("INSERT INTO jobModel (job_id, installer_id, provider_id, name, address, mprn, mpan1, mpan2, appointment_date, appointment_time, postcode) VALUES (?,?,?,?,?,?,?,?,?,?,?) ", JobID, InstallerID, ProviderID, Name, Address, MPRN, MPAN1, MPAN2, AppointmentDate, AppointmentTime, Postcode);
                } else
                {
                    // The update leaves installer_id and provider_id as they were first inserted;
                    // only the other fields take the latest values.
                    await database.ExecuteAsync("UPDATE jobModel SET name = ?, address = ?, mprn = ?, mpan1 = ?, mpan2 = ?, appointment_date = ?, appointment_time = ?, postcode = ? WHERE job_id = ?", Name, Address, MPRN, MPAN1, MPAN2, AppointmentDate, AppointmentTime, Postcode, JobID);
                }
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
        }
        public async Task<int> RemoveJob(int JobID)
        {
            // Delete an existing job based on the JobID
            try
            {
                // Deletes by the local id column, not job_id; 0 is returned whether or not a row
                // matched or the delete failed.
                await database.ExecuteAsync("DELETE FROM jobModel WHERE id = ?", JobID);
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
            return 0;
        }

        public async void RemoveOldJobs()
        {
            // Delete old jobs dated before today
            try
            {
                // appointment_date is compared as text with today's date in yyyyMMdd form, so this
                // follows calendar order only when stored dates use the same eight-digit form;
                // jobs dated today stay because the test is strictly less than.
                await database.ExecuteAsync("DELETE FROM jobModel WHERE appointment_date < ?", DateTime.Now.ToString("yyyyMMdd"));
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
        }
        public async void UpdateDeviceSubscription(string userID, string subscription)
        {
            try
            {
                // Changes every appModel row with this user ID, and none when there is no match.
                await database.ExecuteAsync("UPDATE appModel SET subscription = ? WHERE UserID = ?", subscription, userID);
            } catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
        }

        public async void UpdateDevicePasswordResetCode(string userID,string passwordResetCode)
        {
            try
            {
                // The column is written here, but because appModel has no property for it, the
                // objects from GetDeviceID do not carry it back.
                await database.ExecuteAsync("UPDATE appModel SET passwordResetCode = ? WHERE UserID = ?", passwordResetCode, userID);
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
        }


        public async Task<List<appModel>> GetDeviceID()
        {
            // returns the device ID as the first row, there should only ever be one row.
            List<appModel> listApp = new List<appModel>();
            try
            {
                // If the query throws, the empty list created above is returned, so callers see
                // the same result as for an empty table.
                listApp = await database.QueryAsync<appModel>("SELECT * FROM appModel");
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
            return listApp;
        }

        public async void RemoveDevice()
        {
            // Removes the device for API changes
            try
            {
                // Clears every appModel row, including the stored email, password hash and
                // subscription.
                await database.ExecuteAsync("DELETE FROM appModel");
            } catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
        }

        // ****************************
        // *
        // *	API Supplier Methods
        // *
        // ****************************

        // Gets a list of all the downloaded Suppliers
        public Task<List<supplierModel>> GetSupplierItemsAsync()
        {
            // No ORDER BY is applied to the supplier rows.
            return database.Table<supplierModel>().ToListAsync();
        }

        // Gets a list of all the downloaded Jobs
        public Task<List<jobModel>> GetJobItemsAsync()
        {
            // RemoveOldJobs is async void, so its delete is started but not awaited, and the query
            // below can run before it completes.
            RemoveOldJobs();        // clean up jobs that are past the current date, no point showing them.
            // Date and time are ordered as text, so the order is by time only when both use
            // fixed-width formats.
            return database.Table<jobModel>().OrderBy(x => x.appointment_date).ThenBy(y => y.appointment_time).ToListAsync();
        }

        public async Task<List<supplierModel>> SubscribedSuppliers()
        {
            // Only the subscription column comes back, so callers can count the "on" rows but
            // cannot tell which suppliers they are; the comparison with 'on' is case-sensitive.
            return (await database.QueryAsync<supplierModel>("SELECT subscription FROM supplierModel WHERE subscription = 'on'"));
        }

        // Insert a supplier into the local repository
        public async void InsertSupplier(string id, string activationCode, string supplierName, string supplierEmail, string supplierLogo, string supplierDeletedAt, string supplierUpdatedAt, string supplierCreatedAt, string subscription)
        {
            try
            {
                // id is a primary key without autoincrement, so inserting an id already present
                // breaks the constraint; the error is caught and printed and the existing row
                // stays unchanged.
                await database.ExecuteAsync("INSERT INTO supplierModel (id, activation_code, name, email, logo, deleted_at, updated_at, created_at, subscription) VALUES (?,?,?,?,?,?,?,?,?)", id, activationCode, supplierName, supplierEmail, supplierLogo, supplierDeletedAt, supplierUpdatedAt, supplierCreatedAt, subscription);
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
            }
        }

        // Delete a Supplier - pass in the ID
        public async Task<int> DeleteSupplier(int id)
        {
            // Unlike most methods here, a failure is not caught and reaches the caller; 0 is
            // returned however many rows were removed.
            await database.ExecuteAsync("DELETE FROM supplierModel WHERE id = ?", id);
            return 0;
        }

        // See if passed in supplier activation code can be found in the device's database
        public async Task<List<supplierModel>> GetSupplierByActivationCode(string activationCode)
        {
            // if * is passed then a full list of the supplier records is returned, usually used to check if there are any suppliers
            // in the database
            List<supplierModel> list;
            // Only activation_code is selected, so callers get a count or a match check rather
            // than full supplier records.
            if (activationCode == "*")
            {
                list = await database.QueryAsync<supplierModel>("SELECT activation_code FROM supplierModel");
            } else
            {
                // COLLATE NOCASE makes the match ignore ASCII case, so "abc1" finds "ABC1".
                list = await database.QueryAsync<supplierModel>("SELECT activation_code FROM supplierModel WHERE activation_code = ? COLLATE NOCASE", activationCode);
            }
            return list;
        }


        // ****************************
        // *
        // *	Survey Methods
        // *
        // ****************************


        // Insert a survey
        public async Task<int> InsertSurvey(string surveyData, string surveyStatus)
        {
            try
            {
                // The status goes into processedData, the column GetSurveyItemsAsync filters on; 0
                // means the row was inserted and 1 means the insert threw.
                await database.ExecuteAsync("INSERT INTO surveyModel (surveyData, processedData) VALUES (?,?)", surveyData, surveyStatus);
                return 0;
            }
            catch (Exception ex)
            {
                Console.Write(ex.Message);
                return 1;
            }
        }

        public async Task<List<surveyModel>> GetSurveyItemsAsync(string status)
        {
            // Matches the status string exactly as InsertSurvey stored it.
            return (await database.QueryAsync<surveyModel>("SELECT * FROM surveyModel WHERE processedData = ?",status));
        }

        // Delete a Survey - pass in the ID
        public async Task<int> DeleteSurvey(int id)
        {
            // Exceptions are not caught here; 0 is returned whether or not a row with this ID
            // existed.
            await database.ExecuteAsync("DELETE FROM surveyModel WHERE id = ?", id);
            return 0;
        }
    }
}
