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
		private readonly string _start = "<DateTime>" + XmlConvert.ToString(DateTime.Now.AddSeconds(-1), XmlDateTimeSerializationMode.Unspecified) + "</DateTime>";

		public FilesTests(SiteFixture site)
		{
			_client = new SoapClient(site.Address);
			_client.SignIn("admin", new byte[0]);
			XmlElement depot = _client.CreateDepot("files-" + Guid.NewGuid());
			_depot = new Guid(depot["ID"].InnerText);
			_root = new Guid(depot["RootID"].InnerText);
		}

		private Guid Folder(string name, Guid parent)
		{
			return new Guid(_client.Sealed("CreateFolder", Xml("name", name), Xml("parentID", parent)).InnerText);
		}

		private Guid File(Guid parent, string path, string name)
		{
			return new Guid(_client.Sealed("AddFileWithPath", Xml("firstParentID", parent), Xml("path", path), Xml("name", name), Xml("data", new byte[] { 1 }), Xml("comment", "one"), Xml("checkOut", true)).InnerText);
		}

		private string Refused(Action call)
		{
			return Assert.Throws<SoapFault>(call).Message;
		}

		[Fact]
		public void FoldersAreMadeRenamedDeletedRestoredAndRemoved()
		{
			Guid a = Folder("a", _root);
			Assert.Contains("already stands", Refused(() => Folder("A", _root)));
			_client.Sealed("RenameFolder", Xml("folderID", a), Xml("newName", "b"));
			Assert.Equal("b", _client.Sealed("GetFolderProperties", Xml("folderID", a)).FirstChild["Name"].InnerText);
			_client.Sealed("DeleteFolder", Xml("folderID", a));
			Assert.Contains(a.ToString(), _client.Sealed("GetDeleteInfo", Xml("depotID", _depot)).InnerXml);
			Folder("b", _root);
			Assert.Contains("already stands", Refused(() => _client.Sealed("RestoreObject", Xml("objectID", a), Xml("newName", ""))));
			Assert.Equal("1", _client.Sealed("RestoreObject", Xml("objectID", a), Xml("newName", "c")).InnerText);
			Guid file = File(a, "d", "f");
			_client.Sealed("DeleteObjectPersistent", Xml("objectID", a));
			Assert.Contains(file.ToString(), _client.Sealed("GetPersistentDeletedObjects", Xml("depotID", _depot), "<lastDate>" + _start + "</lastDate>").InnerXml);
			Assert.Contains(a.ToString(), _client.Sealed("GetPersistentDeletedObjectsByIDs", Xml("depotID", _depot), Guids("objectIDs", a)).InnerXml);
			Assert.Contains("does not exist", Refused(() => _client.Sealed("GetFolderProperties", Xml("folderID", a))));
		}

		[Fact]
		public void FileIsAddedCheckedInTwiceAndEachVersionReadBack()
		{
			Guid file = File(_root, "x/y", "f.txt");
			Func<int, byte, string> checkIn = (version, data) => _client.Sealed("AddFileData", Xml("fileID", file), Xml("data", new byte[] { data }), Xml("clientVersion", version), Xml("comment", "c"), Xml("unLockAfterCheckIn", true)).InnerText;
			Assert.Equal("true", checkIn(1, 2));
			Assert.Equal("true", checkIn(2, 3));
			Assert.Equal("false", checkIn(2, 4));
			for (int version = 1; version <= 3; version++)
				Assert.Equal(Convert.ToBase64String(new byte[] { (byte)version }), _client.Sealed("GetFileVersion", Xml("fileID", file), Xml("version", version)).FirstChild["Data"].InnerText);
			Assert.Equal("3", _client.Sealed("GetLatestVersionForFile", Xml("fileID", file)).FirstChild["Version"].InnerText);
			XmlElement properties = (XmlElement)_client.Sealed("GetFileProperties", Xml("fileID", file)).FirstChild;
			Assert.Equal(Guid.Empty.ToString(), properties["LockedBy"].InnerText);
			Func<int, string> newer = version => _client.Sealed("GetLatestVersionFileIDs", "<info><GetLatestFileInfoStruct>" + Xml("FileID", file) + Xml("Version", version) + "</GetLatestFileInfoStruct></info>").InnerText;
			Assert.Equal(file.ToString(), newer(2));
			Assert.Equal("", newer(3));
			XmlNodeList folders = _client.Sealed("GetAllFoldersByChildIDs", Guids("childIDs", file, File(_root, "x\\y", "g.txt"))).GetElementsByTagName("Name");
			Assert.Equal(3, folders.Count);
			Assert.Equal("y", folders[2].InnerText);
			Guid label = new Guid(_client.Sealed("LabelFiles", Xml("labelName", "l"), Xml("labelParentID", _root), Xml("srcFolderID", _root), Guids("fileIDs", file), Xml("comment", "")).InnerText);
			string copy = _client.Sealed("GetLatestVersionForFolder", Xml("folderID", label)).GetElementsByTagName("FileID")[0].InnerText;
			Assert.Equal("Label", _client.Sealed("GetAllFoldersByChildIDs", Guids("childIDs", new Guid(copy))).GetElementsByTagName("FolderType")[1].InnerText);
			Assert.Contains("already stands", Refused(() => File(_root, "x/y", "F.TXT")));
		}

		[Fact]
		public void FilesAndTreesAreCopiedAndMoved()
		{
			Guid a = Folder("a", _root), b = Folder("b", _root), inner = Folder("i", a), file = File(a, "", "f");
			_client.Sealed("CopyFiles", Xml("srcFolderID", a), Xml("dstFolderID", b), Guids("fileIDs", file));
			Assert.Equal(1, _client.Sealed("GetLatestVersionForFolder", Xml("folderID", b)).GetElementsByTagName("FileSourceData").Count);
			Assert.Contains("already stands", Refused(() => _client.Sealed("MoveFiles", Xml("srcFolderID", a), Xml("dstFolderID", b), Guids("fileIDs", file))));
			_client.Sealed("CopyTree", Xml("sourceID", a), Xml("destinationID", b));
			Assert.Contains("already stands", Refused(() => File(b, "a", "f")));
			Assert.Contains("into itself", Refused(() => _client.Sealed("MoveTree", Xml("sourceID", a), Xml("destinationID", inner))));
			_client.Sealed("MoveTree", Xml("sourceID", b), Xml("destinationID", inner));
			_client.Sealed("MoveFiles", Xml("srcFolderID", a), Xml("dstFolderID", _root), Guids("fileIDs", file));
			string moves = _client.Sealed("GetMoveInfo", Xml("depotID", _depot), "<lastUpdate>" + _start + "</lastUpdate>").InnerXml;
			Assert.Contains(b.ToString(), moves);
			Assert.Contains(file.ToString(), moves);
			XmlElement depot = _client.CreateDepot("files-" + Guid.NewGuid());
			_client.Sealed("MoveTree", Xml("sourceID", a), Xml("destinationID", depot["RootID"].InnerText));
			Assert.Equal(depot["ID"].InnerText, _client.Sealed("GetFolderProperties", Xml("folderID", inner)).FirstChild["DepotID"].InnerText);
		}
	}
}
