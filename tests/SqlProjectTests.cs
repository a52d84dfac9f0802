using System;
using System.Linq;
using System.Text;
using System.Xml;
using Xunit;

namespace Backend.Tests
{
	[Collection("site")]
	public class SqlProjectTests
	{
		private readonly SiteFixture _site;
		private readonly SoapClient _admin;
		private Guid _depot, _project, _proc, _view;

		public SqlProjectTests(SiteFixture site)
		{
			_site = site;
			_admin = new SoapClient(site.Address);
			_admin.SignIn("admin", new byte[0]);
			string name = Guid.NewGuid().ToString();
			_admin.Sealed("CreateDepot", X("name", name), X("description", ""), X("isActive", true));
			_depot = Find(_admin.Sealed("GetAllDepots"), name);
			_admin.Sealed("CreateSqlProject", X("depotID", _depot), X("name", "P"));
			_project = Find(Projects(), "P");
			_proc = Add("proc", "StoredProcedure", false);
			_view = Add("view", "View", false);
		}

		[Fact]
		public void ObjectVersionsLabelsBranchesDatesAndDeletes()
		{
			_admin.Sealed("LabelSqlProject", X("sourceProjectId", _project), X("labelName", "L"), X("comment", "c"));
			string before = D("date", DateTime.Now);
			Update(_admin, _proc, 1, false);
			Assert.Equal("proc", Texts("GetSqlObject", X("objectID", _proc), X("version", 1), X("type", "View")));
			Assert.Equal("proc2", Texts("GetSqlObject", X("objectID", _proc), X("version", 2), X("type", "View")));
			Assert.Equal("proc,view", Texts("GetSqlObjectsByIDAndDate", SoapClient.Guids("objectIDs", _proc, _view), before, X("setText", true)));
			Guid label = Find(_admin.Sealed("GetSqlProjectLabels", X("projectId", _project)), "L");
			Assert.Equal("proc", Texts("GetSqlObjects", X("projectID", label), X("type", "StoredProcedure")));
			_admin.Sealed("DeleteSqlProjectPersistent", X("projectID", label));
			Assert.Equal("", Texts("GetSqlObjects", X("projectID", label), X("type", "StoredProcedure")));
			Assert.Equal("0", _admin.Sealed("RestoreSqlProject", X("projectID", label), X("newName", "L")).InnerText);
			_admin.Sealed("BranchSqlProject", X("sourceProjectId", _project), X("branchName", "B"), X("comment", "c"));
			_admin.Sealed("CopySqlProject", X("sourceProjectId", _project), X("copyName", "C"), X("comment", "c"));
			Assert.Equal("proc2", Texts("GetSqlObjects", X("projectID", Find(Projects(), "B")), X("type", "StoredProcedure")));
			Assert.Contains("SqlView", _admin.Sealed("GetSqlObjects", X("projectID", Find(Projects(), "C")), X("type", "View")).OuterXml);

			_admin.Sealed("DeleteSqlObject", X("objectID", _view));
			Assert.Equal("", Texts("GetSqlObjects", X("projectID", _project), X("type", "View")));
			Assert.Equal("view", Texts("GetDeletedSqlObjects", X("projectID", _project)));
			Assert.Equal("1", _admin.Sealed("RestoreSqlObject", X("objectID", _view), X("newName", "")).InnerText);
			Assert.Contains("<Name>view</Name>", _admin.Sealed("GetSqlObjects", X("projectID", _project), X("type", "View")).InnerXml);
			_admin.Sealed("DeleteSqlObjectPersistent", X("objectID", _view));
			Assert.Equal("proc2", Texts("GetLatestSqlObjects", SoapClient.Guids("objectIDs", _proc, _view), X("type", "View")));
		}

		[Fact]
		public void HistoryByObjectProjectAndDepot()
		{
			Update(_admin, _proc, 1, false);
			Assert.Equal("2,1", History("GetSqlObjectHistory", X("objectID", _proc)));
			Assert.Equal("2,1", History("GetSqlProjectHistoryByType", X("projectID", _project), X("type", "StoredProcedure")));
			Assert.Equal("2,1,1,0", History("GetSqlProjectHistoryByProject", X("projectId", _project)));
			Assert.Equal("2,1,1", History("GetSqlProjectHistoryByDepot", X("depotID", _depot), "", 3));
		}

		[Fact]
		public void UpdateBehindOrOfAnotherUsersLockIsRefused()
		{
			Guid locked = Add("locked", "Trigger", true);
			string login = Guid.NewGuid().ToString();
			_admin.Sealed("SaveUser", X("userID", Guid.Empty), X("login", login), X("name", login), X("isLocked", false), X("canChangePassword", true));
			SoapClient other = new SoapClient(_site.Address);
			other.SignIn(login, new byte[0]);
			Refused("locked by another", () => Update(other, locked, 1, false));
			Refused("locked by another", () => other.Sealed("LockSqlObjects", X("projectID", _project), SoapClient.Guids("objectIDs", locked), X("type", "Trigger")));
			Update(_admin, locked, 1, false);
			Refused("newer version", () => Update(other, locked, 1, false));
			Update(other, locked, 2, true);
			Refused("locked by another", () => Update(_admin, locked, 3, false));
		}

		[Fact]
		public void GroupMembersAreAddedAndRemoved()
		{
			_admin.Sealed("AddSqlGroup", X("projectID", _project), X("name", "G"), SoapClient.Guids("objects", _proc));
			Guid group = Find(Groups(), "G");
			_admin.Sealed("AddSqlGroupMembers", X("groupID", group), SoapClient.Guids("objectIDs", _view, _proc));
			Assert.Equal(2, Groups().GetElementsByTagName("guid").Count);
			_admin.Sealed("RemoveSqlGroupMembers", X("groupID", group), SoapClient.Guids("objectIDs", _proc));
			Assert.Equal(_view.ToString(), Groups().GetElementsByTagName("guid")[0].InnerText);
		}

		private static string X(string name, object value)
		{
			return SoapClient.Xml(name, value);
		}

		private static string D(string name, DateTime value)
		{
			return "<" + name + ">" + X("DateTime", value) + "</" + name + ">";
		}

		private static void Refused(string message, Action call)
		{
			Assert.Contains(message, Assert.Throws<SoapFault>(call).Message);
		}

		private static Guid Find(XmlElement answer, string name)
		{
			return new Guid(answer.GetElementsByTagName("Name").Cast<XmlNode>().Single(node => node.InnerText == name).ParentNode["ID"].InnerText);
		}

		private XmlElement Projects()
		{
			return _admin.Sealed("GetSqlProjects", X("depotID", _depot));
		}

		private XmlElement Groups()
		{
			return _admin.Sealed("GetSqlGroupsByProjectID", X("projectID", _project));
		}

		private Guid Add(string name, string type, bool lockAfterAdd)
		{
			_admin.Sealed("AddSqlObject", X("projectID", _project), X("name", name), X("owner", "dbo"), X("text", Encoding.UTF8.GetBytes(name)), X("comment", ""),
				X("type", type), X("isQuotedIdent", true), X("lockAfterAdd", lockAfterAdd));
			return Find(_admin.Sealed("GetSqlObjects", X("projectID", _project), X("type", type)), name);
		}

		private static void Update(SoapClient client, Guid id, int clientVersion, bool keepCheckOut)
		{
			client.Sealed("UpdateSqlObject", X("objectID", id), X("owner", "dbo"), X("text", Encoding.UTF8.GetBytes("proc" + (clientVersion + 1))), X("comment", ""),
				X("isQuotedIdent", true), X("clientVersion", clientVersion), X("keepCheckOut", keepCheckOut));
		}

		private string Texts(string method, params string[] parameters)
		{
			return Values(_admin.Sealed(method, parameters), "Text");
		}

		private string History(string method, string id, string type = "", int max = 9)
		{
			return Values(_admin.Sealed(method, id, type, D("startDate", DateTime.Now.AddHours(-1)), D("endDate", DateTime.Now.AddHours(1)), X("maxResult", max)), "Version");
		}

		private static string Values(XmlElement answer, string name)
		{
			return string.Join(",", answer.GetElementsByTagName(name).Cast<XmlNode>().Select(node => node.InnerText));
		}
	}
}
