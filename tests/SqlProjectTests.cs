/*
 * Tests the SQL project calls against a new depot per test instance, holding project P with a
 * stored procedure proc and a view view whose texts are their own names. Update writes the text
 * proc plus the next version number, so updating from version 1 makes proc2. Texts, History and
 * Values join the matching elements of an answer with commas, so the tests compare plain strings.
 * Find picks an entry by exact name and answers its ID, used for projects, labels, groups and
 * objects alike.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using Xunit;
using static Backend.Tests.SoapClient;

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
			_admin = site.SignIn();
			// A GUID name keeps the depot apart from other tests' depots on the shared site.
			_depot = new Guid(_admin.CreateDepot(Guid.NewGuid().ToString())["ID"].InnerText);
			_admin.Sealed("CreateSqlProject", Xml("depotID", _depot), Xml("name", "P"));
			_project = Find(Projects(), "P");
			_proc = Add("proc", "StoredProcedure", false);
			_view = Add("view", "View", false);
		}

		[Fact]
		public void ObjectVersionsLabelsBranchesDatesAndDeletes()
		{
			_admin.Sealed("LabelSqlProject", Xml("sourceProjectId", _project), Xml("labelName", "L"), Xml("comment", "c"));
			// The time before the update, to read the objects as they were then.
			string before = D("date", DateTime.Now);
			Update(_admin, _proc, 1, false);
			Assert.Equal("proc", Texts("GetSqlObject", Xml("objectID", _proc), Xml("version", 1), Xml("type", "View")));
			Assert.Equal("proc2", Texts("GetSqlObject", Xml("objectID", _proc), Xml("version", 2), Xml("type", "View")));
			// At before, proc still had its first text.
			Assert.Equal("proc,view", Texts("GetSqlObjectsByIDAndDate", Guids("objectIDs", _proc, _view), before, Xml("setText", true)));
			Guid label = Find(_admin.Sealed("GetSqlProjectLabels", Xml("projectId", _project)), "L");
			// The label L was taken before the update, so it holds proc's first text.
			Assert.Equal("proc", Texts("GetSqlObjects", Xml("projectID", label), Xml("type", "StoredProcedure")));
			_admin.Sealed("DeleteSqlProjectPersistent", Xml("projectID", label));
			Assert.Equal("", Texts("GetSqlObjects", Xml("projectID", label), Xml("type", "StoredProcedure")));
			// The test expects 0 here, while the restore of a deleted object below answers 1.
			Assert.Equal("0", _admin.Sealed("RestoreSqlProject", Xml("projectID", label), Xml("newName", "L")).InnerText);
			_admin.Sealed("BranchSqlProject", Xml("sourceProjectId", _project), Xml("branchName", "B"), Xml("comment", "c"));
			_admin.Sealed("CopySqlProject", Xml("sourceProjectId", _project), Xml("copyName", "C"), Xml("comment", "c"));
			// The branch takes the latest text, proc2 for proc.
			Assert.Equal("proc2", Texts("GetSqlObjects", Xml("projectID", Find(Projects(), "B")), Xml("type", "StoredProcedure")));
			Assert.Contains("SqlView", _admin.Sealed("GetSqlObjects", Xml("projectID", Find(Projects(), "C")), Xml("type", "View")).OuterXml);

			// After DeleteSqlObject the view drops from the project's list, shows among the
			// deleted objects and can be restored.
			_admin.Sealed("DeleteSqlObject", Xml("objectID", _view));
			Assert.Equal("", Texts("GetSqlObjects", Xml("projectID", _project), Xml("type", "View")));
			Assert.Equal("view", Texts("GetDeletedSqlObjects", Xml("projectID", _project)));
			Assert.Equal("1", _admin.Sealed("RestoreSqlObject", Xml("objectID", _view), Xml("newName", "")).InnerText);
			Assert.Contains("<Name>view</Name>", _admin.Sealed("GetSqlObjects", Xml("projectID", _project), Xml("type", "View")).InnerXml);
			_admin.Sealed("DeleteSqlObjectPersistent", Xml("objectID", _view));
			// After the persistent delete only proc's latest text is answered for the two IDs.
			Assert.Equal("proc2", Texts("GetLatestSqlObjects", Guids("objectIDs", _proc, _view), Xml("type", "View")));
		}

		[Fact]
		public void HistoryByObjectProjectAndDepot()
		{
			Update(_admin, _proc, 1, false);
			// Newest version first.
			Assert.Equal("2,1", History("GetSqlObjectHistory", Xml("objectID", _proc)));
			Assert.Equal("2,1", History("GetSqlProjectHistoryByType", Xml("projectID", _project), Xml("type", "StoredProcedure")));
			Assert.Equal("2,1,1,0", History("GetSqlProjectHistoryByProject", Xml("projectId", _project)));
			// maxResult 3 cuts the depot history to its first three entries.
			Assert.Equal("2,1,1", History("GetSqlProjectHistoryByDepot", Xml("depotID", _depot), "", 3));
		}

		[Fact]
		public void UpdateBehindOrOfAnotherUsersLockIsRefused()
		{
			// Added with lockAfterAdd, so the admin holds its lock.
			Guid locked = Add("locked", "Trigger", true);
			string login = Guid.NewGuid().ToString();
			// An empty userID makes a new user; its login is a GUID so runs don't clash, and it
			// signs in with the default empty password.
			_admin.Sealed("SaveUser", Xml("userID", Guid.Empty), Xml("login", login), Xml("name", login), Xml("isLocked", false), Xml("canChangePassword", true));
			SoapClient other = _site.SignIn(login);
			Refused("locked by another", () => Update(other, locked, 1, false));
			Refused("locked by another", () => other.Sealed("LockSqlObjects", Xml("projectID", _project), Guids("objectIDs", locked), Xml("type", "Trigger")));
			// The admin's update from version 1 to 2, without keepCheckOut, leaves the other user
			// a version behind rather than locked out.
			Update(_admin, locked, 1, false);
			Refused("newer version", () => Update(other, locked, 1, false));
			// From version 2 with keepCheckOut, the other user makes version 3 and keeps the lock,
			// so the admin is refused.
			Update(other, locked, 2, true);
			Refused("locked by another", () => Update(_admin, locked, 3, false));
		}

		[Fact]
		public void GroupMembersAreAddedAndRemoved()
		{
			_admin.Sealed("AddSqlGroup", Xml("projectID", _project), Xml("name", "G"), Guids("objects", _proc));
			Guid group = Find(Groups(), "G");
			_admin.Sealed("AddSqlGroupMembers", Xml("groupID", group), Guids("objectIDs", _view, _proc));
			// proc was already a member, so adding it again leaves two members, not three.
			Assert.Equal(2, Groups().GetElementsByTagName("guid").Count);
			_admin.Sealed("RemoveSqlGroupMembers", Xml("groupID", group), Guids("objectIDs", _proc));
			Assert.Equal(_view.ToString(), Groups().GetElementsByTagName("guid")[0].InnerText);
		}

		/// <summary>
		/// Wraps a DateTime element in the named element, as the date parameters here expect.
		/// </summary>
		private static string D(string name, DateTime value)
		{
			return "<" + name + ">" + Xml("DateTime", value) + "</" + name + ">";
		}

		private static void Refused(string message, Action call)
		{
			Assert.Contains(message, Assert.Throws<SoapFault>(call).Message);
		}

		private static Guid Find(XmlElement answer, string name)
		{
			// Single throws unless exactly one Name matches, so a missing or repeated name fails
			// the test.
			return new Guid(answer.GetElementsByTagName("Name").Cast<XmlNode>().Single(node => node.InnerText == name).ParentNode["ID"].InnerText);
		}

		private XmlElement Projects()
		{
			return _admin.Sealed("GetSqlProjects", Xml("depotID", _depot));
		}

		private XmlElement Groups()
		{
			return _admin.Sealed("GetSqlGroupsByProjectID", Xml("projectID", _project));
		}

		private Guid Add(string name, string type, bool lockAfterAdd)
		{
			_admin.Sealed("AddSqlObject", Xml("projectID", _project), Xml("name", name), Xml("owner", "dbo"), Xml("text", Encoding.UTF8.GetBytes(name)), Xml("comment", ""),
				Xml("type", type), Xml("isQuotedIdent", true), Xml("lockAfterAdd", lockAfterAdd));
			return Find(_admin.Sealed("GetSqlObjects", Xml("projectID", _project), Xml("type", type)), name);
		}

		private static void Update(SoapClient client, Guid id, int clientVersion, bool keepCheckOut)
		{
			client.Sealed("UpdateSqlObject", Xml("objectID", id), Xml("owner", "dbo"), Xml("text", Encoding.UTF8.GetBytes("proc" + (clientVersion + 1))), Xml("comment", ""),
				Xml("isQuotedIdent", true), Xml("clientVersion", clientVersion), Xml("keepCheckOut", keepCheckOut));
		}

		private string Texts(string method, params string[] parameters)
		{
			return Values(_admin.Sealed(method, parameters), "Text");
		}

		private string History(string method, string id, string type = "", int max = 9)
		{
			// The window reaches an hour back and ahead of now, so it holds everything this test
			// made; an empty type adds nothing to the call.
			return Values(_admin.Sealed(method, id, type, D("startDate", DateTime.Now.AddHours(-1)), D("endDate", DateTime.Now.AddHours(1)), Xml("maxResult", max)), "Version");
		}

		private static string Values(XmlElement answer, string name)
		{
			return string.Join(",", answer.GetElementsByTagName(name).Cast<XmlNode>().Select(node => node.InnerText));
		}
	}
}
