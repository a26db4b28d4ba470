/*
 * Platform service that supplies the SQLite connection used for the local tables.
 */
using SQLite;

namespace Com.BribeRa.VideoChat.Services
{
  public interface IDatabase
  {
    SQLiteConnection GetConnection();
  }
}
