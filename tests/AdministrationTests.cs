/*
 * Drives the administration calls of the running site over SOAP. Each test signs in with SignIn()
 * and no arguments, builds depots, users and groups under names that carry a fresh GUID, and
 * checks what the listing calls return after each change. The replies of SaveUser and CreateGroup
 * are not read for an ID, so MakeUser and MakeGroup find their new records by searching the
 * listings with Find. The tests share one SiteFixture through the "site" collection.
 */
using System;
using System.Xml;
using Xunit;
using static Backend.Tests.SoapClient;

namespace Backend.Tests
{
	[Collection("site")]
	public class AdministrationTests
	{
		/// <summary>
		/// MakeUser gives this password to every user it creates, and the tests sign in with it.
		/// </summary>
		private static readonly byte[] Password = { 1, 2, 3 };
		private readonly SiteFixture _site;

		public AdministrationTests(SiteFixture site)
		{
			_site = site;
		}

		[Fact]
		public void DepotIsListedChangedAndEnteredOnlyWithAccess()
		{
			SoapClient admin = _site.SignIn();
			string name = "depot-" + Guid.NewGuid(), login = "u-" + Guid.NewGuid();
			Guid depotID = new Guid(admin.CreateDepot(name)["ID"].InnerText), userID = MakeUser(admin, login);
			string depot = Xml("depotID", depotID);
			SoapClient user = _site.SignIn(login, Password);
			// A user without access gets "false" from LoginToDepot, not a fault.
			Assert.Equal("false", user.Sealed("LoginToDepot", depot).InnerText);
			// Grants access by naming the user in newAccessObjects; GetDepotAccessObjects then
			// lists the user's ID.
			admin.Sealed("SaveDepotAccess", depot, Guids("newAccessObjects", userID));
			Assert.Contains(userID.ToString(), admin.Sealed("GetDepotAccessObjects", depot).InnerXml);
			Assert.Equal("true", user.Sealed("LoginToDepot", depot).InnerText);
			// Deactivating the depot shuts the user out again and drops the depot from
			// GetAllDepots.
			admin.Sealed("ActiveDeactiveDepot", depot, Xml("activate", false));
			Assert.Equal("false", user.Sealed("LoginToDepot", depot).InnerText);
			Assert.DoesNotContain(name, admin.Sealed("GetAllDepots").InnerXml);
			admin.Sealed("UpdateDepot", depot, Xml("name", name + "-2"));
			// GetDepotInfo takes no depot ID and still lists the deactivated depot under its new
			// name.
			Assert.Contains(name + "-2", admin.Sealed("GetDepotInfo").InnerXml);
			// A project is made first, so the empty GetSqlProjects reply after DeleteDepot shows
			// that deletion removes the depot's projects too.
			admin.Sealed("CreateSqlProject", depot, Xml("name", "P"));
			admin.Sealed("DeleteDepot", depot);
			Assert.DoesNotContain(name, admin.Sealed("GetDepotInfo").InnerXml);
			Assert.Equal("", admin.Sealed("GetSqlProjects", depot).InnerText);
		}

		[Fact]
		public void UserAndGroupAreSavedSignedInAndDeleted()
		{
			SoapClient admin = _site.SignIn();
			string login = "u-" + Guid.NewGuid();
			Guid userID = MakeUser(admin, login), groupID = MakeGroup(admin, "Read CheckIn", userID);
			// "admin" already exists, so a second user with that login is refused with this fault
			// message.
			Assert.Contains("A user with this login already exists.", Assert.Throws<SoapFault>(() => MakeUser(admin, "admin")).Message);
			Guid own = Guid.NewGuid();
			// A userID that is not Guid.Empty and is new to the server becomes the new user's ID,
			// as the next line checks.
			admin.Sealed("SaveUser", Xml("userID", own), Xml("login", login + "-own"), Xml("isLocked", false), Xml("canChangePassword", true));
			Assert.Equal(own.ToString(), Find(admin.Sealed("GetAllUsers"), "Login", login + "-own")["ID"].InnerText);
			// The user's only group holds Read CheckIn, so GetAllUsers fails with a fault code
			// containing "Permission".
			Assert.Contains("Permission", Assert.Throws<SoapFault>(() => _site.SignIn(login, Password).Sealed("GetAllUsers")).Code);
			XmlElement group = Find(admin.Sealed("GetAllGroups"), "ID", groupID);
			// Rights read back in the same space-separated form that SaveGroup stored.
			Assert.Equal("Read CheckIn", group["Rights"].InnerText);
			Assert.Contains(userID.ToString(), group["Members"].InnerXml);
			admin.Sealed("DeleteGroup", Xml("groupID", groupID));
			Assert.DoesNotContain(groupID.ToString(), admin.Sealed("GetAllGroups").InnerXml);
			Assert.Equal("true", admin.Sealed("DeleteUser", Xml("userID", userID)).InnerText);
			// After DeleteUser, signing in as that user faults.
			Assert.Throws<SoapFault>(() => _site.SignIn(login, Password));
		}

		[Fact]
		public void PermissionsAreSavedLoadedAndInForce()
		{
			SoapClient admin = _site.SignIn();
			XmlElement depot = admin.CreateDepot("depot-" + Guid.NewGuid());
			Guid depotID = new Guid(depot["ID"].InnerText), userID = MakeUser(admin, "u-" + Guid.NewGuid()), groupID = MakeGroup(admin, "Read", userID);
			// Names the depot's root folder. Both SavePermissions and
			// LoadCurrentPermissionForUsers use this position.
			string at = Xml("depotID", depotID) + Xml("objectID", depot["RootID"].InnerText);
			string permission = "<PermissionStructLight>" + Xml("AccessObjectID", groupID) + Xml("Rights", "Read CheckOut") + "</PermissionStructLight>";
			// Wrapped in savePermissions the entry is added; the same entry wrapped in
			// delPermission below removes it.
			admin.Sealed("SavePermissions", at, "<savePermissions>" + permission + "</savePermissions>");
			// Lists the permissions under the depot that changed after lastUpdate. An hour back
			// includes the entry just saved, and an hour ahead leaves it out.
			Func<int, string> load = hours => admin.Sealed("LoadPermissions", Xml("parentID", depotID), "<lastUpdate>" + Xml("DateTime", DateTime.Now.AddHours(hours)) + "</lastUpdate>").InnerXml;
			Assert.Contains(groupID.ToString(), load(-1));
			Assert.DoesNotContain(groupID.ToString(), load(1));
			// The user's effective rights at the root. The group gives Read and the saved entry
			// gives Read CheckOut, so this is "Read CheckOut"; once the entry is removed it falls
			// back to the group's "Read".
			Func<string> rights = () => Find(admin.Sealed("LoadCurrentPermissionForUsers", at), "AccessObjectID", userID)["Rights"].InnerText;
			Assert.Equal("Read CheckOut", rights());
			Guid file = admin.AddFile(new Guid(depot["RootID"].InnerText), "a", "f", 0, false);
			// A file added under the root shows the root's rights for the user.
			Assert.Equal("Read CheckOut", Find(admin.Sealed("LoadCurrentPermissionForUsers", Xml("objectID", file), Xml("depotID", depotID)), "AccessObjectID", userID)["Rights"].InnerText);
			admin.Sealed("SavePermissions", at, "<delPermission>" + permission + "</delPermission>");
			Assert.Equal("Read", rights());
		}

		[Fact]
		public void UploadLimitIsSavedAndReadBack()
		{
			SoapClient admin = _site.SignIn();
			// The current upload limit plus 1024, so the saved value differs from the one already
			// stored.
			int limit = int.Parse(admin.Sealed("GetServerOptions").InnerText) + 1024;
			admin.Sealed("SaveServerOptions", "<newOptions>" + Xml("FileUploadLimit", limit) + "</newOptions>");
			// A new session reads the saved limit through the client call.
			Assert.Equal(limit.ToString(), _site.SignIn().Sealed("GetServerOptionsForClient").InnerText);
		}

		/// <summary>
		/// Returns the parent of the first element named child whose text equals value.ToString(),
		/// for example the user element that holds a matching Login. It returns null when nothing
		/// matches, so the ["ID"] read chained after it then throws NullReferenceException.
		/// </summary>
		private static XmlElement Find(XmlElement result, string child, object value)
		{
			foreach (XmlElement item in result.GetElementsByTagName(child))
			{
				if (item.InnerText == value.ToString())
					return (XmlElement)item.ParentNode;
			}
			return null;
		}

		private static Guid MakeUser(SoapClient admin, string login)
		{
			// Guid.Empty as userID makes SaveUser create a new user; the ID is then looked up by
			// login.
			admin.Sealed("SaveUser", Xml("userID", Guid.Empty), Xml("login", login), Xml("name", login), Xml("isLocked", false), Xml("canChangePassword", true));
			Guid userID = new Guid(Find(admin.Sealed("GetAllUsers"), "Login", login)["ID"].InnerText);
			admin.Sealed("SetPassword", Xml("userID", userID), Xml("password", Password));
			return userID;
		}

		private static Guid MakeGroup(SoapClient admin, string rights, Guid member)
		{
			string name = "g-" + Guid.NewGuid();
			// The group starts with rights None and no members; SaveGroup then sets the wanted
			// rights and the single member.
			admin.Sealed("CreateGroup", Xml("name", name), Xml("rights", "None"));
			Guid groupID = new Guid(Find(admin.Sealed("GetAllGroups"), "Name", name)["ID"].InnerText);
			admin.Sealed("SaveGroup", Xml("groupID", groupID), Xml("name", name), Xml("rights", rights), Guids("members", member));
			return groupID;
		}
	}
}
