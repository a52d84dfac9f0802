/*
 * Checks locking, transactional check-ins and history over SOAP. xUnit builds a new instance for
 * each test, so the constructor gives every test a fresh depot and an admin session. Property
 * reads one field of a file from GetFileProperties. AddFile takes the folder, a subpath, the name,
 * a content byte and whether the file stays checked out. CheckIn takes the file, the version it
 * builds on, a content byte and whether to unlock.
 */
using System;
using System.Xml;
using Xunit;
using static Backend.Tests.SoapClient;

namespace Backend.Tests
{
	[Collection("site")]
	public class CheckOutTests
	{
		/// <summary>
		/// The ID that LockedBy shows while the admin account holds a file.
		/// </summary>
		private const string Admin = "a0000000-0000-0000-0000-000000000001";
		private readonly SiteFixture _site;
		private readonly SoapClient _admin;
		private readonly Guid _depot, _root;

		public CheckOutTests(SiteFixture site)
		{
			_site = site;
			_admin = site.SignIn();
			XmlElement depot = _admin.CreateDepot("checkout-" + Guid.NewGuid());
			_depot = new Guid(depot["ID"].InnerText);
			_root = new Guid(depot["RootID"].InnerText);
		}

		private string Property(Guid file, string name)
		{
			return _admin.Sealed("GetFileProperties", Xml("fileID", file)).FirstChild[name].InnerText;
		}

		[Fact]
		public void CheckOutHoldsOffOthersUntilUndoneOrCheckedIn()
		{
			string login = "co-" + Guid.NewGuid();
			// The user is made without SetPassword and signed in with the one-argument SignIn.
			_admin.Sealed("SaveUser", Xml("userID", Guid.Empty), Xml("login", login), Xml("name", login), Xml("isLocked", false), Xml("canChangePassword", true));
			SoapClient user = _site.SignIn(login);
			// f stays checked out by the admin; g is free.
			Guid file = _admin.AddFile(_root, "", "f", 1, true), free = _admin.AddFile(_root, "", "g", 1, false);
			// Checks out g and f in one call. It fails as a whole when either is held by someone
			// else, so the user's refused attempt leaves g unlocked too, as the next lines check.
			Func<SoapClient, string> checkOut = client => client.Sealed("CheckOutFilesWithCheck", Guids("fileIDs", free, file)).InnerText;
			Assert.Equal("false", checkOut(user));
			// The user cannot check in a file that the admin holds.
			Assert.Equal("false", user.CheckIn(file, 1, 2, true));
			Assert.Equal(Guid.Empty.ToString(), Property(free, "LockedBy"));
			XmlNodeList locks = _admin.Sealed("GetLockInfo", Xml("depotID", _depot)).GetElementsByTagName("Login");
			// Only the admin's lock on f is listed, so the failed call took no lock.
			Assert.Equal(1, locks.Count);
			Assert.Equal("admin", locks[0].InnerText);
			Assert.Equal("true", _admin.Sealed("UndoCheckOut", Guids("fileIDs", file)).InnerText);
			// Once the admin undoes its check-out the user takes both files, and the admin is then
			// refused.
			Assert.Equal("true", checkOut(user));
			Assert.Equal("false", checkOut(_admin));
			// Takes f from the user without the check, so the admin's check-in below succeeds.
			_admin.Sealed("CheckOutFilesWithoutCheck", Guids("fileIDs", file));
			// false keeps the lock after checking in, so LockedBy is still the admin.
			Assert.Equal("true", _admin.CheckIn(file, 1, 2, false));
			Assert.Equal(Admin, Property(file, "LockedBy"));
			// Builds on version 2, which the previous check-in made, and releases the lock.
			Assert.Equal("true", _admin.CheckIn(file, 2, 2, true));
			Assert.Equal(Guid.Empty.ToString(), Property(file, "LockedBy"));
		}

		[Fact]
		public void TransactionLandsAllVersionsOrNone()
		{
			Guid a = _admin.AddFile(_root, "", "a", 1, false), b = _admin.AddFile(_root, "", "b", 1, false);
			// Begins a transaction, adds one byte to a and b at the given client versions, and
			// commits with unlock.
			Func<int, int, string> commit = (versionA, versionB) =>
			{
				string tran = Xml("tranID", _admin.Sealed("BeginFileTransaction").InnerText);
				foreach (var file in new[] { Tuple.Create(a, versionA), Tuple.Create(b, versionB) })
					_admin.Sealed("AddFileDataTransactional", Xml("fileID", file.Item1), Xml("data", new byte[] { 3 }), Xml("clientVersion", file.Item2), Xml("comment", "t"), tran);
				return _admin.Sealed("CommitFileTransaction", tran, Xml("unLockAfterCheckIn", true)).InnerText;
			};
			// Both files are at version 1, so both move to version 2.
			Assert.Equal("true", commit(1, 1));
			// a's version 2 is current but b's version 1 is stale, so the commit fails and a stays
			// at 2: nothing lands.
			Assert.Equal("false", commit(2, 1));
			Assert.Equal("2", Property(a, "Version"));
			// A tranID that BeginFileTransaction never gave out is still accepted. After the
			// rollback the commit returns "true", yet neither file gains a version.
			string rolledBack = Xml("tranID", Guid.NewGuid());
			_admin.Sealed("AddFileDataTransactional", Xml("fileID", a), Xml("data", new byte[] { 4 }), Xml("clientVersion", 2), Xml("comment", "t"), rolledBack);
			_admin.Sealed("RollbackFileTransaction", rolledBack);
			Assert.Equal("true", _admin.Sealed("CommitFileTransaction", rolledBack, Xml("unLockAfterCheckIn", true)).InnerText);
			Assert.Equal("2", Property(b, "Version"));
			Assert.Equal("2", Property(a, "Version"));
		}

		[Fact]
		public void HistoryOfFileAndTreeIsNewestFirstAndCut()
		{
			// The file gains three actions in order: Created, CheckedIn, Renamed.
			Guid folder = _admin.CreateFolder("h", _root), file = _admin.AddFile(folder, "", "f", 1, false);
			_admin.CheckIn(file, 1, 2, true);
			_admin.Sealed("RenameFile", Xml("fileID", file), Xml("newName", "g"));
			// Runs a history call for one object with Guid.Empty as parentID and returns its
			// Action elements.
			Func<string, Guid, int, XmlNodeList> history = (method, id, max) => _admin.Sealed(method, Xml("objectID", id), Xml("parentID", Guid.Empty), Xml("maxResult", max)).GetElementsByTagName("Action");
			XmlNodeList actions = history("GetHistory", file, 10);
			// Newest first.
			Assert.Equal(new[] { "Renamed", "CheckedIn", "Created" }, new[] { actions[0].InnerText, actions[1].InnerText, actions[2].InnerText });
			Assert.Equal(3, actions.Count);
			// The folder's tree history has one entry more than the file's three.
			Assert.Equal(4, history("GetTreeHistory", folder, 10).Count);
			// maxResult 2 keeps only the two newest entries.
			actions = history("GetTreeHistory", folder, 2);
			Assert.Equal(2, actions.Count);
			Assert.Equal("Renamed", actions[0].InnerText);
		}
	}
}
