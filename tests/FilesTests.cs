/*
 * Exercises folder and file operations over SOAP in a fresh depot per test instance: making,
 * renaming, deleting, restoring and purging folders, checking in and reading versions, labelling,
 * and copying and moving files and trees. Refused runs a call the server must reject and returns
 * the fault text for matching. _start is sent as lastDate or lastUpdate, so the change listings
 * cover what the test does.
 */
using System;
using System.Xml;
using Xunit;
using static Backend.Tests.SoapClient;

namespace Backend.Tests
{
	[Collection("site")]
	public class FilesTests
	{
		private readonly SoapClient _client;
		private readonly Guid _depot, _root;
		/// <summary>
		/// Field initializers run before the constructor body, so this lies one second before the
		/// depot is made and every change of the test comes after it.
		/// </summary>
		private readonly string _start = "<DateTime>" + XmlConvert.ToString(DateTime.Now.AddSeconds(-1), XmlDateTimeSerializationMode.Unspecified) + "</DateTime>";

		public FilesTests(SiteFixture site)
		{
			_client = site.SignIn();
			XmlElement depot = _client.CreateDepot("files-" + Guid.NewGuid());
			_depot = new Guid(depot["ID"].InnerText);
			_root = new Guid(depot["RootID"].InnerText);
		}

		private string Refused(Action call)
		{
			return Assert.Throws<SoapFault>(call).Message;
		}

		[Fact]
		public void FoldersAreMadeRenamedDeletedRestoredAndRemoved()
		{
			Guid a = _client.CreateFolder("a", _root);
			// Names clash regardless of case: "A" is refused next to "a".
			Assert.Contains("already stands", Refused(() => _client.CreateFolder("A", _root)));
			_client.Sealed("RenameFolder", Xml("folderID", a), Xml("newName", "b"));
			Assert.Equal("b", _client.Sealed("GetFolderProperties", Xml("folderID", a)).FirstChild["Name"].InnerText);
			_client.Sealed("DeleteFolder", Xml("folderID", a));
			// A deleted folder is listed by GetDeleteInfo and can still be restored.
			Assert.Contains(a.ToString(), _client.Sealed("GetDeleteInfo", Xml("depotID", _depot)).InnerXml);
			_client.CreateFolder("b", _root);
			// An empty newName restores under the old name "b", which the new folder now holds, so
			// it is refused; "c" succeeds and the call returns "1".
			Assert.Contains("already stands", Refused(() => _client.Sealed("RestoreObject", Xml("objectID", a), Xml("newName", ""))));
			Assert.Equal("1", _client.Sealed("RestoreObject", Xml("objectID", a), Xml("newName", "c")).InnerText);
			Guid file = _client.AddFile(a, "d", "f", 1, true);
			// Removes the folder for good. Its file then shows among the objects purged since
			// _start, the folder is found by its ID, and its properties can no longer be read.
			_client.Sealed("DeleteObjectPersistent", Xml("objectID", a));
			Assert.Contains(file.ToString(), _client.Sealed("GetPersistentDeletedObjects", Xml("depotID", _depot), "<lastDate>" + _start + "</lastDate>").InnerXml);
			Assert.Contains(a.ToString(), _client.Sealed("GetPersistentDeletedObjectsByIDs", Xml("depotID", _depot), Guids("objectIDs", a)).InnerXml);
			Assert.Contains("does not exist", Refused(() => _client.Sealed("GetFolderProperties", Xml("folderID", a))));
		}

		[Fact]
		public void FileIsAddedCheckedInTwiceAndEachVersionReadBack()
		{
			Guid file = _client.AddFile(_root, "x/y", "f.txt", 1, true);
			Assert.Equal("true", _client.CheckIn(file, 1, 2, true));
			Assert.Equal("true", _client.CheckIn(file, 2, 3, true));
			// Version 3 exists, so a check-in that builds on 2 is refused.
			Assert.Equal("false", _client.CheckIn(file, 2, 4, true));
			for (int version = 1; version <= 3; version++)
				Assert.Equal(Convert.ToBase64String(new byte[] { (byte)version }), _client.Sealed("GetFileVersion", Xml("fileID", file), Xml("version", version)).FirstChild["Data"].InnerText);
			Assert.Equal("3", _client.Sealed("GetLatestVersionForFile", Xml("fileID", file)).FirstChild["Version"].InnerText);
			XmlElement properties = (XmlElement)_client.Sealed("GetFileProperties", Xml("fileID", file)).FirstChild;
			Assert.Equal(Guid.Empty.ToString(), properties["LockedBy"].InnerText);
			// Lists the file when the server holds a newer version than the one given: 2 gives the
			// file's ID, 3 gives nothing.
			Func<int, string> newer = version => _client.Sealed("GetLatestVersionFileIDs", "<info><GetLatestFileInfoStruct>" + Xml("FileID", file) + Xml("Version", version) + "</GetLatestFileInfoStruct></info>").InnerText;
			Assert.Equal(file.ToString(), newer(2));
			Assert.Equal("", newer(3));
			// "x/y" and "x\\y" reach the same folders, so the chain above both files has three
			// entries, with y last.
			XmlNodeList folders = _client.Sealed("GetAllFoldersByChildIDs", Guids("childIDs", file, _client.AddFile(_root, "x\\y", "g.txt", 1, true))).GetElementsByTagName("Name");
			Assert.Equal(3, folders.Count);
			Assert.Equal("y", folders[2].InnerText);
			// Labelling returns the label folder's ID; the copy of f inside it is read from
			// GetLatestVersionForFolder.
			Guid label = new Guid(_client.Sealed("LabelFiles", Xml("labelName", "l"), Xml("labelParentID", _root), Xml("srcFolderID", _root), Guids("fileIDs", file), Xml("comment", "")).InnerText);
			string copy = _client.Sealed("GetLatestVersionForFolder", Xml("folderID", label)).GetElementsByTagName("FileID")[0].InnerText;
			Assert.Equal("Label", _client.Sealed("GetAllFoldersByChildIDs", Guids("childIDs", new Guid(copy))).GetElementsByTagName("FolderType")[1].InnerText);
			// File names also clash regardless of case.
			Assert.Contains("already stands", Refused(() => _client.AddFile(_root, "x/y", "F.TXT", 1, true)));
		}

		[Fact]
		public void FilesAndTreesAreCopiedAndMoved()
		{
			Guid a = _client.CreateFolder("a", _root), b = _client.CreateFolder("b", _root), inner = _client.CreateFolder("i", a), file = _client.AddFile(a, "", "f", 1, true);
			_client.Sealed("CopyFiles", Xml("srcFolderID", a), Xml("dstFolderID", b), Guids("fileIDs", file));
			// The copy puts one file in b, so moving f into b afterwards is refused.
			Assert.Equal(1, _client.Sealed("GetLatestVersionForFolder", Xml("folderID", b)).GetElementsByTagName("FileSourceData").Count);
			Assert.Contains("already stands", Refused(() => _client.Sealed("MoveFiles", Xml("srcFolderID", a), Xml("dstFolderID", b), Guids("fileIDs", file))));
			// CopyTree copies a with its contents into b as a subfolder "a", so adding f at path
			// "a" under b clashes.
			_client.Sealed("CopyTree", Xml("sourceID", a), Xml("destinationID", b));
			Assert.Contains("already stands", Refused(() => _client.AddFile(b, "a", "f", 1, true)));
			// Moving a into its own child i is refused.
			Assert.Contains("into itself", Refused(() => _client.Sealed("MoveTree", Xml("sourceID", a), Xml("destinationID", inner))));
			// b and everything in it moves under i, leaving the chain a, i, b.
			_client.Sealed("MoveTree", Xml("sourceID", b), Xml("destinationID", inner));
			_client.Sealed("MoveFiles", Xml("srcFolderID", a), Xml("dstFolderID", _root), Guids("fileIDs", file));
			// The moves since _start include tree b and file f.
			string moves = _client.Sealed("GetMoveInfo", Xml("depotID", _depot), "<lastUpdate>" + _start + "</lastUpdate>").InnerXml;
			Assert.Contains(b.ToString(), moves);
			Assert.Contains(file.ToString(), moves);
			XmlElement depot = _client.CreateDepot("files-" + Guid.NewGuid());
			// Moving a to the root of another depot also changes the DepotID of its descendants,
			// as i shows.
			_client.Sealed("MoveTree", Xml("sourceID", a), Xml("destinationID", depot["RootID"].InnerText));
			Assert.Equal(depot["ID"].InnerText, _client.Sealed("GetFolderProperties", Xml("folderID", inner)).FirstChild["DepotID"].InnerText);
		}
	}
}
