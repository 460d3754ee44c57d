/*
 * Keeps Employee records in a local SQLite file through one shared async connection. The
 * constructor waits until the Employee table exists, so later reads, inserts and clears find it.
 */
using ixvitor.Models;
using SQLite;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ixvitor.Databases
{
    public class DBemac
    {
        readonly SQLiteAsyncConnection _database;
        public DBemac(string dbPath)
        {
            _database = new SQLiteAsyncConnection(dbPath);
            _database.CreateTableAsync<Employee>().Wait();
        }
      
        public Task<List<Employee>> GetsCurrentEmployee()
        {
            return _database.Table<Employee>().ToListAsync();
        }


        public Task<int> SaveLoginAsync(Employee employee)
        {                   
            return _database.InsertAsync(employee);
        }


        public Task<int> DeleteLoginAsync(Employee employee)
        {                      
            // Empties the whole table, so a later GetsCurrentEmployee call returns an empty list.
            return _database.ExecuteAsync("DELETE FROM   Employee");
        }
    }
}
