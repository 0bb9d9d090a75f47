/*
 * Integration tests for the shop upload program against a fresh SQLite file and the UploadServer
 * program. UploadServerFixture starts that server once for the test class, as a mono child process
 * on a free loopback port. Xunit builds a new ShopTests for each test, and each constructor points
 * the connection string, server URL and account settings at test values and then rebuilds shop.db
 * from schema.sql. Tests seed tables with raw SQL, run chgorder or OrderTask, and check scores,
 * statuses and the bookmark times kept in the Setting table.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using NDolls.Data;
using NDolls.Data.Entity;
using NShop.Funs;
using NShop.sale;
using qualevex.Param;
using qualevex.Service;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts the stand-in upload server on a free loopback port.
    /// </summary>
    public class UploadServerFixture : IDisposable
    {
        /// <summary>
        /// The URL ends with "/", which HttpListener prefixes require.
        /// </summary>
        public readonly string Url = "http://127.0.0.1:" + FreePort() + "/";
        private readonly Process server;

        public UploadServerFixture()
        {
            ManualResetEvent listening = new ManualResetEvent(false);
            // Runs UploadServer.exe from the test output folder under mono and passes Url as its
            // first argument, so it listens there rather than at the App.config address. Standard
            // output is redirected so the fixture can see the server's first line.
            server = Process.Start(new ProcessStartInfo("mono", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UploadServer.exe") + " " + Url) { UseShellExecute = false, RedirectStandardOutput = true });
            // The server's first output line is printed after listener.Start, so any line releases
            // the wait. WaitOne gives up after 20 seconds and its result is ignored, so a server
            // that never starts shows up later as failed uploads.
            server.OutputDataReceived += (sender, e) => listening.Set();
            server.BeginOutputReadLine();
            listening.WaitOne(20000);
        }

        public static int FreePort()
        {
            // Port 0 lets the OS pick a free port. Stopping the probe after reading the port
            // releases it for the server, or leaves it with no listener in the unreachable-server
            // case.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        public void Dispose()
        {
            // The server's accept loop never ends by itself, so the process is killed.
            server.Kill();
        }
    }

    public class ShopTests : IClassFixture<UploadServerFixture>
    {
        /// <summary>
        /// This is the same argument Program.Main passes. Because xunit makes a new class instance
        /// per test, each test gets a fresh task.
        /// </summary>
        private readonly OrderTask task = new OrderTask("2012-12-12 12:12:12");

        public ShopTests(UploadServerFixture fixture)
        {
            // Set here: under Mono, ConfigurationManager reads nothing in the test's AppDomain once
            // System.Web has been used.
            DbConfig.ConnectionString = "Data Source=shop.db";
            // These static values are reset for every test, which undoes the theory's changes to
            // UserAccount and ServerURL.
            Server.ServerURL = fixture.Url;
            Constant.UserType = "shop";
            Constant.UserAccount = "shop001";
            // Deleting the file gives each test an empty database; File.Delete does not throw when
            // the file is missing.
            File.Delete("shop.db");
            Sql(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schema.sql")));
        }

        private static void Sql(string sql, params object[] values)
        {
            // RepositoryBase is used here only for its static SQL helpers; its type argument
            // matters only to QueryList.
            RepositoryBase<EntityBase>.Excute(sql, values);
        }

        private static object Value(string sql)
        {
            // Returns the first column of the first row. SQLite integers come back as long, hence
            // 19L and 0L in the asserts.
            return RepositoryBase<EntityBase>.Query(sql).Rows[0][0];
        }

        private static string Bookmark(string key)
        {
            // Null when the key has no row, so an unset bookmark can be asserted with Null.
            return new SettingService().GetSetting(key)?.SValue;
        }

        [Fact]
        public void ChgmemberscoreCreditsKnownMembersOnceAndLeavesUnknownOnesOpen()
        {
            Sql("insert into qualevex_Member (MemberNo, Scores) values ('M1', 5)");
            Sql("insert into qualevex_order (ID, FlowNo, MemberNo, ReceivablePrice, Status) values (1, 'F1', 'M1', 12.99, 0), (2, 'F2', 'M1', 3.5, 1), (3, 'F3', 'X9', 8, 0), (4, null, 'M1', 2, 0)");
            // It runs twice to show that a second run credits nothing more.
            new chgorder().chgmemberscore();
            new chgorder().chgmemberscore();
            // 19 = 5 + 12 + 2. Order 1 gives 12 for 12.99, and order 4 gives 2 despite its null
            // FlowNo. Order 2 already has Status 1 and adds nothing.
            Assert.Equal(19L, Value("select Scores from qualevex_Member"));
            Assert.Equal("1 12", Value("select Status || ' ' || Scores from qualevex_order where ID=1"));
            // The order of X9, a member not in qualevex_Member, is expected to stay at Status 0.
            Assert.Equal(0L, Value("select Status from qualevex_order where ID=3"));
        }

        [Fact]
        public void UploadOrdersSendsTheOrdersAfterTheBookmarkInBatches()
        {
            // Rows are inserted out of time order. The first batch of two is expected to end at
            // 11:00. That holds only if the oldest row, earlier than the time given to OrderTask,
            // is skipped and the rest go in CreateTime order. F2, with an empty MemberNo, is still
            // expected to be sent.
            Sql("insert into qualevex_order (FlowNo, MemberNo, ReceivablePrice, CreateTime) values ('F0', 'M1', 1, '2011-01-01 09:00:00'), ('F3', 'M1', 3, '2026-12-01 12:00:00'), ('F1', 'M1', 1, '2026-12-01 10:00:00'), ('F2', '', 2, '2026-12-01 11:00:00')");
            task.UploadOrders(2);
            Assert.Equal("2026-12-01 11:00:00", Bookmark("LastTime"));
            task.UploadOrders(2);
            Assert.Equal("2026-12-01 12:00:00", Bookmark("LastTime"));
        }

        [Fact]
        public void UploadGoodsInSendsTheRecordsAfterTheBookmark()
        {
            Sql("insert into qualevex_GoodsIn (BarCode, Quantity, CreateTime) values ('690001', 10, '2026-12-01 08:00:00'), ('690002', 4, '2026-12-02 08:00:00')");
            task.UploadGoodsIn(10);
            // The bookmark is expected to become the newest CreateTime among the records sent.
            Assert.Equal("2026-12-02 08:00:00", Bookmark("LastTimeGoodsIn"));
        }

        [Fact]
        public void UploadGoodsMarksNewGoodsThenSendsEachChangedProductOnce()
        {
            Sql("insert into qualevex_Goods (ID, BarCode, Name, Price, Status, UpdateTime) values (1, '690001', 'Tea', 4.5, 0, '2026-12-01 09:00:00'), (2, null, 'Coffee', 6, 0, '2026-12-01 09:00:00')");
            task.UploadGoods(10);
            // The first run is expected to set both new products to Status 1 with a fixed
            // UpdateTime and to leave LastTimeGoods unset. Product 2 counts too, despite its null
            // BarCode.
            Assert.Equal(2L, Value("select count(*) from qualevex_Goods where Status=1 and UpdateTime='2011-11-11 11:11:11'"));
            Assert.Null(Bookmark("LastTimeGoods"));

            // Five ticks give the time a fraction of 0.0000005 s. The expected bookmark keeps all
            // seven fractional digits of the stored value.
            DateTime changed = new DateTime(2026, 12, 13, 10, 0, 0).AddTicks(5);
            Sql("update qualevex_Goods set UpdateTime=@p0 where ID=1", changed);
            task.UploadGoods(1);
            Assert.Equal("2026-12-13 10:00:00.0000005", Bookmark("LastTimeGoods"));
            // With a batch of one, product 1 sent again would keep the bookmark where it is.
            Sql("update qualevex_Goods set UpdateTime=@p0 where ID=2", changed.AddTicks(1));
            task.UploadGoods(1);
            Assert.Equal("2026-12-13 10:00:00.0000006", Bookmark("LastTimeGoods"));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void AFailedUploadLeavesBookmarksAndGoodsAsTheyWere(bool serverReachable)
        {
            // When the server is reachable, an empty UserAccount makes it answer "error: no
            // useraccount". Otherwise the URL points at a probed port with no listener, so the
            // connection is refused. Either way, no bookmark is expected to be saved and the goods
            // are expected to keep Status 0.
            if (serverReachable)
                Constant.UserAccount = "";
            else
                Server.ServerURL = "http://127.0.0.1:" + UploadServerFixture.FreePort() + "/";
            Sql("insert into qualevex_order (FlowNo, MemberNo, ReceivablePrice, CreateTime) values ('F1', 'M1', 1, '2026-12-01 10:00:00')");
            Sql("insert into qualevex_GoodsIn (BarCode, Quantity, CreateTime) values ('690001', 10, '2026-12-01 08:00:00')");
            Sql("insert into qualevex_Goods (BarCode, Name, Price, Status, UpdateTime) values ('690001', 'Tea', 4.5, 0, '2026-12-01 09:00:00')");
            task.UploadOrders(10);
            task.UploadGoodsIn(10);
            task.UploadGoods(10);
            Assert.Equal(0L, Value("select count(*) from Setting"));
            Assert.Equal(0L, Value("select Status from qualevex_Goods"));
        }

        [Fact]
        public void ABatchTooLargeToSendIsCutAndTheRestGoesNextRun()
        {
            // A recursive CTE makes 150 orders, one a minute from 00:01 to 02:30. Their flow and
            // member numbers are random hex, which compresses poorly.
            Sql("with recursive n(i) as (select 1 union all select i + 1 from n where i < 150) insert into qualevex_order (FlowNo, MemberNo, ReceivablePrice, CreateTime) select hex(randomblob(16)), hex(randomblob(8)), i, datetime('2026-12-01', '+' || i || ' minutes') from n");
            task.UploadOrders(150);
            string first = Bookmark("LastTime");
            // The first bookmark must fall strictly between the first and last order times, so
            // some orders but not all were sent.
            Assert.True(string.CompareOrdinal(first, "2026-12-01 00:01:00") > 0 && string.CompareOrdinal(first, "2026-12-01 02:30:00") < 0, first);
            // Five more runs are expected to send the rest, ending the bookmark at the last
            // order's time.
            for (int run = 0; run < 5; run++)
                task.UploadOrders(150);
            Assert.Equal("2026-12-01 02:30:00", Bookmark("LastTime"));
        }
    }
}
