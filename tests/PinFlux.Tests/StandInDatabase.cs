/*
 * A fresh database with the Pinterest stand-in (stubs/PinterestStub, loaded with its seed.json)
 * running on 127.0.0.1 and the client pointed at it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using PinterestStub;
using Xunit;
using static PinFlux.Pinterest;

namespace PinFlux.Tests
{
    public abstract class StandInDatabase : FreshDatabase, IDisposable
    {
        protected readonly Server Stub = new Server(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seed.json")));
        protected readonly int AccountId, BoardId;

        /// <summary>
        /// Starts the stand-in on a free port, points the client at it and saves the seed's alice
        /// (user 501) as an auto-posting account with her board Soups (9001).
        /// </summary>
        protected StandInDatabase()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Stub.Start(port);
            Pinterest.ApiUrl = "http://127.0.0.1:" + port + "/v5/";
            SaveAccount("alice-session");
            AccountId = Manager.GetAccountIdByUserId("501");
            Manager.SaveBoard(new Board { BoardId = "9001", BoardName = "Soups", BoardUrl = "/alice/soups/", AccountID = AccountId }, true, false);
            BoardId = Manager.GetBoardofAccount(AccountId)[0].ID;
        }

        public void Dispose()
        {
            Stub.Stop();
            Pinterest.AccessToken = null;
        }

        protected static void SaveAccount(string session)
        {
            Manager.SaveUser(new UserInfo { UserID = "501", UserName = "alice", SessionId = session, CsrfToken = "alice-csrf", _Bparam = "", IsAutoPost = true });
        }

        /// <summary>
        /// The columns of the first row that "SELECT " + query gives, joined by "|", flags as 1 or 0.
        /// </summary>
        protected static string Row(string query)
        {
            using (var connection = DBManager.GetConnection())
            using (var reader = DBManager.GetReader("SELECT " + query, connection, new Dictionary<string, object>()))
            {
                reader.Read();
                return string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => reader[i] is bool flag ? (flag ? "1" : "0") : Convert.ToString(reader[i])));
            }
        }

        protected static int Id(string table)
        {
            return int.Parse(Row("MAX(id) FROM " + table));
        }
    }
}
