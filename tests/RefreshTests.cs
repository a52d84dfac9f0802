/*
 * Exercises the service's paged refresh calls against a depot made fresh for each test instance,
 * through a client signed in once per instance. Pages drives one refresh session, named by the
 * instance's _client1 and _refresh IDs, page by page. So the RefreshGetFilesInfo and
 * ConfirmRefresh calls in the tests act on what earlier RefreshTree calls of that same session
 * gathered. Each test builds folders and one-byte files, notes a time, changes something and
 * checks which IDs the refresh calls then answer.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Xunit;
using static Backend.Tests.SoapClient;

namespace Backend.Tests
{
	[Collection("site")]
	public class RefreshTests
	{
		private readonly SoapClient _client;
		/// <summary>
		/// New per test instance, so each test starts its own refresh session; _root is the new
		/// depot's root folder.
		/// </summary>
		private readonly Guid _root, _client1 = Guid.NewGuid(), _refresh = Guid.NewGuid();

		public RefreshTests(SiteFixture site)
		{
			_client = site.SignIn();
			_root = new Guid(_client.CreateDepot("refresh-" + Guid.NewGuid())["RootID"].InnerText);
		}

		private static string Since(DateTime date)
		{
			return "<lastUpdate>" + Xml("DateTime", date) + "</lastUpdate>";
		}

		/// <summary>
		/// Calls a paged method in pages of two until lastRefresh; answers the IDs of all the pages
		/// </summary>
		private List<string> Pages(string method, string tag, params string[] parameters)
		{
			List<string> ids = new List<string>();
			// The cursor starts at the empty GUID, which also marks the first call; afterwards it
			// holds the last ID received, so five folders come in pages of 2, 2 and 1.
			for (string last = Guid.Empty.ToString(); ; )
			{
				XmlElement answer = _client.Sealed(method, Xml("clientID", _client1), Xml("refreshID", _refresh), string.Concat(parameters), Xml("lastObjectID", last), Xml("maxObjects", 2), Xml("isFirstCall", last == Guid.Empty.ToString()));
				foreach (XmlElement item in answer.GetElementsByTagName(tag))
					ids.Add(last = item["ID"].InnerText);
				// Fails the test instead of looping forever if lastRefresh never becomes true.
				Assert.True(ids.Count < 20);
				if (answer["lastRefresh"].InnerText == "true")
					return ids;
			}
		}

		private string Latest(Guid folder)
		{
			return _client.Sealed("GetLatestVersionForFolder", Xml("folderID", folder)).InnerXml;
		}

		[Fact]
		public void TreeIsRefreshedInPagesThenOnlyWhatChanged()
		{
			_client.CreateFolder("d", _client.CreateFolder("e", _root));
			// The tree below the root is e/d and a/b/c, with f1 in a, f2 in b and f3 in c;
			// counting the root's children as level 1, c is the only folder at level 3.
			Guid a = _client.CreateFolder("a", _root), b = _client.CreateFolder("b", a), c = _client.CreateFolder("c", b), f1 = _client.AddFile(a, "", "f1", 1, false), f2 = _client.AddFile(b, "", "f2", 2, false), f3 = _client.AddFile(c, "", "f3", 3, false);
			List<string> tree = Pages("RefreshTree", "FolderStruct", Xml("parentID", _root), Since(DateTime.Now.AddDays(-1)), Xml("maxLevel", 3));
			Assert.Equal(5, tree.Count);
			// maxLevel 2 stops at b, so c is left out.
			Assert.DoesNotContain(c.ToString(), Pages("RefreshTree", "FolderStruct", Xml("parentID", _root), Since(DateTime.Now.AddDays(-1)), Xml("maxLevel", 2)));
			// The test expects the files of the folders from this session's latest tree call,
			// which left out c: f1 and f2.
			Assert.Equal(2, Pages("RefreshGetFilesInfo", "FileStruct").Count);
			DateTime since = DateTime.Now;
			_client.Sealed("RenameFolder", Xml("folderID", c), Xml("newName", "c2"));
			// maxLevel 0 still reaches c at level 3, and only the renamed c changed after since.
			Assert.Equal(new List<string> { c.ToString() }, Pages("RefreshTree", "FolderStruct", Xml("parentID", _root), Since(since), Xml("maxLevel", 0)));
			Assert.Equal(new List<string> { f3.ToString() }, Pages("RefreshGetFilesInfo", "FileStruct"));
			_client.Sealed("ConfirmRefresh", Xml("clientID", _client1), Xml("refreshID", _refresh));
			// After ConfirmRefresh the session has nothing left to send.
			Assert.Empty(Pages("RefreshGetFilesInfo", "FileStruct"));
			// RefreshFiles covers only a's own files, so f2 in b and f3 in c are not answered.
			Assert.Equal(new List<string> { f1.ToString() }, Pages("RefreshFiles", "FileStruct", Xml("folderID", a), Since(since.AddDays(-1))));
			Assert.Empty(Pages("RefreshFiles", "FileStruct", Xml("folderID", a), Since(since)));
			Assert.Contains("<Name>f2</Name>", _client.Sealed("RefreshFilesByIDs", Xml("clientID", _client1), Xml("refreshID", _refresh), Guids("fileIDs", f2)).InnerXml);
			Assert.Contains("<Version>1</Version>", _client.Sealed("GetFileInfo", Guids("fileIDs", f2)).InnerXml);
		}

		[Fact]
		public void TreeMovedFromAnotherDepotIsRefreshedWhole()
		{
			// f5, its child e1 and the file e1.txt are made in a second depot before since, and
			// moved in after it.
			Guid f5 = _client.CreateFolder("f5", new Guid(_client.CreateDepot("other-" + Guid.NewGuid())["RootID"].InnerText)), e1 = _client.CreateFolder("e1", f5), file = _client.AddFile(e1, "", "e1.txt", 1, false);
			DateTime since = DateTime.Now;
			_client.Sealed("MoveTree", Xml("sourceID", f5), Xml("destinationID", _root));
			// The move counts as a change for the whole moved tree, so e1 and its file are
			// refreshed although they were made before since.
			Assert.Contains(e1.ToString(), Pages("RefreshTree", "FolderStruct", Xml("parentID", _root), Since(since), Xml("maxLevel", 0)));
			Assert.Equal(new List<string> { file.ToString() }, Pages("RefreshGetFilesInfo", "FileStruct"));
			Assert.Equal(new List<string> { file.ToString() }, Pages("RefreshFiles", "FileStruct", Xml("folderID", e1), Since(since)));
		}

		[Fact]
		public void LabelsKeepTheirVersionsAndBranchesGoOnAlone()
		{
			Guid p = _client.CreateFolder("p", _root), sub = _client.CreateFolder("s", p), file = _client.AddFile(p, "", "f", 1, false);
			// Labels p as L1 inside its own subfolder s.
			Guid label = new Guid(_client.Sealed("LabelFolder", Xml("srcFolderID", p), Xml("labelParentID", sub), Xml("labelName", "L1"), Xml("comment", "")).InnerText);
			Assert.Equal("true", _client.CheckIn(file, 1, 2, false));
			// The check-in made the file version 2, yet the label keeps version 1 with its byte 1,
			// which Base64 writes as AQ==.
			Assert.Contains("<Version>1</Version><Size>1</Size><Data>AQ==", Latest(label));
			// A label of files made after the check-in takes version 2.
			Guid files = new Guid(_client.Sealed("LabelFiles", Xml("labelName", "L2"), Xml("labelParentID", _root), Xml("srcFolderID", p), Guids("fileIDs", file), Xml("comment", "")).InnerText);
			Assert.Contains("<Version>2</Version>", Latest(files));
			Guid branch = new Guid(_client.Sealed("BranchFolder", Xml("srcFolderID", p), Xml("branchParentID", _root), Xml("branchName", "B"), Xml("comment", "")).InnerText);
			// The branch's copy of the file is the first FileID in its latest listing.
			Guid copy = new Guid(((XmlElement)_client.Sealed("GetLatestVersionForFolder", Xml("folderID", branch)).GetElementsByTagName("FileID")[0]).InnerText);
			// Checking in the copy at its version 2 makes it version 3, while the original stays
			// at 2.
			Assert.Equal("true", _client.CheckIn(copy, 2, 3, false));
			Assert.Contains("<Version>2</Version>", _client.Sealed("GetFileInfo", Guids("fileIDs", file)).InnerXml);
			Assert.Contains("<Version>3</Version>", _client.Sealed("GetFileInfo", Guids("fileIDs", copy)).InnerXml);
			// Branches the file into s, whose listing then shows version 2.
			_client.Sealed("BranchFiles", Guids("fileIDs", file), Xml("dstFolderID", sub), Xml("comment", ""));
			Assert.Contains("<Version>2</Version>", Latest(sub));
		}
	}
}
