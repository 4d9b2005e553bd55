using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using Cyvaro.FrameWork.DataAccess;
using Cyvaro.FrameWork.NftyClient;
using Xunit;

namespace Cyvaro.Tests
{
    public class SqlServerStandIn : StandIn
    {
        /// <summary>
        /// The output name is resolved inside the fixture's scratch folder, and Rows reads the same
        /// file back.
        /// </summary>
        public SqlServerStandIn() : base("sqlserver/tds_server.py", "notifications.jsonl") { }

        public string ConnectionString
        {
            // The port comes from the base class, so each fixture instance points at its own
            // server process.
            get { return "Data Source=127.0.0.1," + Port + ";Initial Catalog=Service;User ID=svc;Password=x"; }
        }

        public string[] Rows
        {
            // Reads the file again on every call, so the result reflects every row stored so far,
            // one JSON object per line.
            get { return File.ReadAllLines(Path.Combine(Folder, "notifications.jsonl")); }
        }
    }

    public class MPTMailClientTests : IClassFixture<SqlServerStandIn>
    {
        private readonly SqlServerStandIn db;

        public MPTMailClientTests(SqlServerStandIn db)
        {
            this.db = db;
        }

        [Fact]
        public void SendQueuesTheMessageAndTheShortOverloadItsDefaults()
        {
            // Every message property is set here so the first stored row can be compared field by
            // field.
            MPTMailClient client = new MPTMailClient(db.ConnectionString);
            MPTMailMessage message = new MPTMailMessage();
            message.From = "ops@example.com";
            message.To = "a@example.com,b@example.com";
            message.CC = "c@example.com";
            message.BCC = null;
            message.Subject = "Invoice 42";
            message.Message = "Your invoice is ready.";
            message.CreateDate = new DateTime(2024, 5, 1, 13, 30, 15);
            message.MaxAttempts = 3;
            message.PurgeFlag = PurgeFlag.NO;
            message.RenderFlag = RenderFlag.YES;
            message.TimeZoneID = 5;
            message.MemberCompanyID = 77;
            Assert.True(client.Send(message));

            // The short overload takes no MaxAttempts, PurgeFlag, RenderFlag or date. The second
            // row shows what it stores instead: MaxAttempts 6, PurgeFlag 1, RenderFlag false, the
            // current date, and empty HtmlBody and URLQueryString.
            Assert.True(client.Send("ops@example.com", "d@example.com", "Hello", "Body", "first try", ApplicationID.BROWSER,
                2, "EST", "PF1", "APP", 8));

            string[] rows = db.Rows;
            Assert.Equal(2, rows.Length);
            // A null BCC is stored as null, while the unset Remarks is stored as an empty string;
            // status and attempt count both start at 0.
            Assert.Contains("\"NotificationID\": 1, \"Ep_Member_ID\": 77, \"FromEmailID\": \"ops@example.com\", \"ToRecipient\": \"a@example.com,b@example.com\", \"CCRecipient\": \"c@example.com\", \"BCCRecipient\": null, \"Subject\": \"Invoice 42\", \"Message\": \"Your invoice is ready.\", \"NotificationType\": 1, \"NotificationStatus\": 0, \"Createdate\": \"2024-05-01 13:30:15\", \"Remarks\": \"\", \"MaxAttempts\": 3, \"NumAttempts\": 0, \"PurgeFlag\": 0, \"AppCode\": 1, \"TimeZoneID\": 5", rows[0]);
            Assert.Contains("\"RenderFlag\": true", rows[0]);
            Assert.Contains("\"NotificationID\": 2, \"Ep_Member_ID\": 8", rows[1]);
            // Only the date part is compared, because the overload stamps the time at the moment
            // it runs.
            Assert.Contains("\"NotificationStatus\": 0, \"Createdate\": \"" + DateTime.Now.ToString("yyyy-MM-dd"), rows[1]);
            Assert.Contains("\"Remarks\": \"first try\", \"MaxAttempts\": 6, \"NumAttempts\": 0, \"PurgeFlag\": 1, \"AppCode\": 1, \"TimeZoneID\": 2, \"TimeZoneDesc\": \"EST\", \"HtmlBody\": \"\", \"PrimaryFieldID\": \"PF1\", \"NotifyApp\": \"APP\", \"RenderFlag\": false, \"URLQueryString\": \"\"", rows[1]);
        }

        [Fact]
        public void SendReturnsFalseWhenTheDatabaseRefusesOrIsDown()
        {
            MPTMailMessage message = new MPTMailMessage();
            message.To = "a@example.com";
            // Nothing listens on a freshly chosen free port, and Connect Timeout=2 bounds the
            // wait. Send returns false here instead of throwing.
            Assert.False(new MPTMailClient("Data Source=127.0.0.1," + MPTHTTPCleintTests.FreePort() + ";User ID=svc;Password=x;Connect Timeout=2").Send(message));

            // A database without the procedure answers as SQL Server does, and the error reaches Send.
            SqlException refused = Assert.Throws<SqlException>(() =>
                SqlHelper.ExecuteNonQuery(db.ConnectionString, CommandType.StoredProcedure, "usp_MI_Unknown"));
            // 2812 is SQL Server's error number for a stored procedure that cannot be found.
            Assert.Equal(2812, refused.Number);
        }
    }
}
