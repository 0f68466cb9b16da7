/*
 * Exercises the database operations that the host finds for form type "3921". They run against an
 * in-process TdsServer loaded with the Forms2022_3921.sql script, over a real SqlConnection. xUnit
 * builds a new instance for each test, so every test gets its own server, schema, empty table and
 * connection, and Dispose tears them down. Operations take lists of object, and each returns a
 * DatabaseOperationResult whose Success, Exception and Sql the tests inspect.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Example;
using FireFormInterfaces;
using RalriTo.Forms2022;
using TdsServer = SqlServerStandIn.TdsServer;
using Xunit;

namespace Tests
{
    /// <summary>3921 records through _3921_DatabaseOperations, as the host calls it, against the SQL Server stand-in.</summary>
    public class DatabaseTests : IDisposable
    {
        /// <summary>
        /// The server is built before the connection because the connection string needs its Port.
        /// </summary>
        private readonly TdsServer _server = new TdsServer(0, File.ReadAllText(Path.Combine(Checkout.Root, "sql", "Forms2022_3921.sql")));
        private readonly SqlConnection _connection;
        private readonly IDatabaseOperations _operations = Program.FindDataOperations("3921");

        public DatabaseTests()
        {
            // With Pooling=False, disposing the connection closes it outright, so no pooled
            // connection outlives the server that is disposed after it.
            _connection = new SqlConnection("Server=127.0.0.1," + _server.Port + ";User ID=sa;Password=stand-in;Encrypt=False;Pooling=False");
            // SetConnection must run first, because every other operation throws until it has, as
            // the last test shows.
            _operations.SetConnection(new Program.HostConnection { Connection = _connection });
        }

        public void Dispose()
        {
            _connection.Dispose();
            _server.Dispose();
        }

        /// <summary>
        /// Every field is filled, and only Id and the name vary with id, so Record(7) is named
        /// "Employee 7".
        /// </summary>
        private static _3921 Record(long id)
        {
            return new _3921
            {
                Id = id, CORRECTED_ = true, VOID_ = false, EMPLOYEES_Name1_ = "Employee " + id, TRANSFERORS_TIN_ = "63-1234567",
                Date_option_granted_ = new DateTime(2019, 4, 1), Date_option_exercised_ = new DateTime(2022, 6, 15),
                Exercise_price_PerShare_ = 12.5m, FMV_PerShare_exercise_date_ = 48.2575m, No_shares_transferred_ = "400"
            };
        }

        /// <summary>
        /// Select fills the very objects it is given, matched by Id and kept in the order of ids.
        /// An Id with no row leaves its object with only Id set, which the delete and duplicate
        /// tests rely on.
        /// </summary>
        private List<_3921> Select(params long[] ids)
        {
            List<object> fresh = ids.Select(id => (object)new _3921 { Id = id }).ToList();
            Assert.True(_operations.Select(fresh).Success);
            return fresh.Cast<_3921>().ToList();
        }

        [Fact]
        public void RecordsRoundTripThroughInsertSelectUpdateAndDelete()
        {
            Assert.True(_operations.Insert(new List<object> { Record(1), Record(2), Record(3) }).Success);

            _3921 read = Select(2).Single();
            Assert.Equal(("Employee 2", true, false, "63-1234567", "400"), (read.EMPLOYEES_Name1_, read.CORRECTED_, read.VOID_, read.TRANSFERORS_TIN_, read.No_shares_transferred_));
            Assert.Equal((new DateTime(2019, 4, 1), new DateTime(2022, 6, 15)), (read.Date_option_granted_, read.Date_option_exercised_));
            Assert.Equal((12.5m, 48.2575m), (read.Exercise_price_PerShare_, read.FMV_PerShare_exercise_date_));
            Assert.Null(read.EMPLOYEES_Name2_);

            _3921 changed = Record(2);
            changed.EMPLOYEES_Name1_ = "Renamed";
            // CORRECTED_ is nullable, so the update must write a database NULL, which is checked
            // at the end.
            changed.CORRECTED_ = null;
            Assert.True(_operations.Update(new List<object> { changed }).Success);
            Assert.True(_operations.Delete(new List<object> { new _3921 { Id = 3 } }).Success);

            List<_3921> after = Select(1, 2, 3);
            // Id 3 was deleted, so its object comes back unfilled and its name stays null.
            Assert.Equal(new[] { "Employee 1", "Renamed", null }, after.Select(r => r.EMPLOYEES_Name1_));
            Assert.Null(after[1].CORRECTED_);
        }

        [Fact]
        public void AThousandRecordsOrMoreGoInChunksAndAllArrive()
        {
            // 1,203 records, more than a thousand, go to a single Insert call, and every one must
            // be readable afterwards with its own name.
            long[] ids = Enumerable.Range(1, 1203).Select(i => (long)i).ToArray();
            Assert.True(_operations.Insert(ids.Select(id => (object)Record(id)).ToList()).Success);

            Assert.All(Select(ids), r => Assert.Equal("Employee " + r.Id, r.EMPLOYEES_Name1_));
        }

        [Fact]
        public void ADuplicateIdFailsWithTheStatement()
        {
            Assert.True(_operations.Insert(new List<object> { Record(7) }).Success);

            DatabaseOperationResult result = _operations.Insert(new List<object> { Record(8), Record(7) });

            Assert.False(result.Success);
            Assert.Contains("PRIMARY KEY", result.Exception.Message);
            Assert.StartsWith("INSERT INTO [Forms2022].[3921] ([Id], ", result.Sql);
            // Record 8 has no row, so nothing from the failed call was kept, not even the record
            // placed ahead of the duplicate 7.
            Assert.Null(Select(8).Single().EMPLOYEES_Name1_);
        }

        [Fact]
        public void AnOperationBeforeSetConnectionThrows()
        {
            // A freshly found operations object has had no SetConnection, so even Insert throws a
            // plain Exception.
            Exception error = Assert.Throws<Exception>(() => Program.FindDataOperations("3921").Insert(new List<object> { Record(1) }));
            Assert.Equal("SetConnection must be called before other methods", error.Message);
        }
    }
}
