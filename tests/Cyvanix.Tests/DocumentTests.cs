/*
 * Checks Dornetro documents on disk against the sample repository: a saved .fren loads back with
 * identical writer XML, the paged export splits documents into folders and byte slices that the
 * readers join again, and the registrar lists the exported registry. Sample loads a repository
 * document, Xml renders a whole document for comparison, and Export builds a host data folder
 * holding the asset settings and the paged registries for aspect and animation. Every test works
 * in its own temp folder, which Dispose deletes. Tests that use Export also reset the host onto
 * that folder. Registrar tests set the StreamingAssets style and force the paged assets to unload
 * first, so a registry loaded by an earlier test does not carry over.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Cyvanix.Dornetro;
using UnityEngine;
using Xunit;

namespace Cyvanix.Tests
{
    /// <summary>
    /// Dornetro documents on disk (issue 4): .fren save and load, the paged export and its readers,
    /// on the sample repository under Assets.
    /// </summary>
    [Collection("Unity")]
    public class DocumentTests : IDisposable
    {
        static readonly Guid MaleBody = new Guid("1f136dd2-5523-6032-338c-3addd3c35bc5");
        static readonly Guid DanceOpen = new Guid("84d0f31d-ab50-5bb1-5693-02b81981eff5");

        /// <summary>
        /// A fresh scratch folder for this test instance, also used as the host's data and state
        /// root by Export.
        /// </summary>
        readonly string temp = Play.NewState();

        static string Assets
        {
            get { return Path.Combine(Cyvanix.Player.Program.FindRoot(), "Assets"); }
        }

        static string Repository(string kind)
        {
            return Path.Combine(Assets, "Dornetro", "Repository", kind);
        }

        static Document Sample(string kind, Guid id)
        {
            // Loads the document named by its id plus the document extension from the kind's
            // repository folder.
            return DocumentZip.Load(Path.Combine(Repository(kind), id + Document.Extension), Repository(kind));
        }

        /// <summary>
        /// The whole document in the writer's form, with no binary buffer.
        /// </summary>
        static string Xml(Document document)
        {
            var stream = new MemoryStream();
            // Any difference in the XML text, including element order, fails the whole-document
            // comparisons that rely on this.
            Assert.Null(new DocumentWriter().Write(stream, document));
            return Encoding.UTF8.GetString(stream.ToArray());
        }

        /// <summary>
        /// A host whose Assets hold the paged export of the sample repository and the asset settings.
        /// </summary>
        string Export()
        {
            var data = Path.Combine(temp, "Assets");
            Directory.CreateDirectory(Path.Combine(data, "Resources"));
            // Only the settings file is copied from the project. After Host.Reset, settings and
            // streaming assets are read from this temp copy.
            File.Copy(Path.Combine(Assets, "Resources", "Dornetro Asset Settings.xml"), Path.Combine(data, "Resources", "Dornetro Asset Settings.xml"));
            Host.Reset(data, Path.Combine(temp, "state"));
            foreach (var kind in new[] { "aspect", "animation" })
            {
                var output = Path.Combine(data, "StreamingAssets", "Dornetro", PagedAssetsHelper.Folder, kind);
                Directory.CreateDirectory(output);
                // Converts each kind's registry and its documents into the paged form under the
                // paged folder.
                PagedAssets.CreateAsset(new StringBuilder(), Path.Combine(Repository(kind), "registry.xml"), Path.Combine(output, "registry.xml"));
            }
            return data;
        }

        /// <summary>
        /// An empty component, needed only because the readers below take a MonoBehaviour.
        /// </summary>
        class Runner : MonoBehaviour
        {
        }

        static MonoBehaviour Behaviour()
        {
            // Makes a new GameObject on every call.
            return new GameObject("Documents").AddComponent<Runner>();
        }

        public void Dispose()
        {
            if (Directory.Exists(temp)) Directory.Delete(temp, true);
        }

        [Fact]
        public void SavedDocumentLoadsBackWhole()
        {
            var document = Sample("aspect", MaleBody);
            // Adds an animation from a second document, so one saved file carries models, morphs,
            // images and an animation.
            document.Animations.AddRange(Sample("animation", DanceOpen).Animations);
            Directory.CreateDirectory(temp);
            var path = Path.Combine(temp, "saved.fren");

            document.Save(path, false);
            var loaded = DocumentZip.Load(path, temp);

            // Beyond matching XML, the spot checks confirm the binary data round-trips: the vertex
            // count, one vertex position, a morph's vertices, image bytes, the move context and a
            // null curve. The values are those of the sample.
            Assert.Equal(Xml(document), Xml(loaded));
            Assert.Equal(44, loaded.Models[0].Vertices.Count);
            Assert.Equal(document.Models[0].Vertices[9].Position, loaded.Models[0].Vertices[9].Position);
            Assert.Equal(2, loaded.Models[0].Morphs.Single(i => i.Names.Default == "Mouth_A").Vertices.Count);
            Assert.Equal(document.Images[1].Data, loaded.Images[1].Data);
            Assert.Equal(MoveContext.Open, loaded.Animations[0].MoveContext);
            Assert.Null(loaded.Animations[0].Items[0].Items[0].CurveQuad);
        }

        [Fact]
        public void DocumentWithoutBinaryBufferKeepsEverythingInItsXml()
        {
            var document = Sample("aspect", MaleBody);
            var stream = new MemoryStream();

            DocumentZip.WriteDocument(stream, "index.xml", document, false, true, true, false, false);
            // Rewinds so the load reads from the start of what was written.
            stream.Position = 0;
            var loaded = DocumentZip.Load(stream, null);

            Assert.Equal(Xml(document), Xml(loaded));
        }

        [Fact]
        public void ReaderGivesNewIdOnlyWhenAskedAndTheDocumentHasNone()
        {
            var document = Document.CreateEmpty();
            document.Id = Guid.Empty;
            var xml = new MemoryStream();
            new DocumentWriter().Write(xml, document);

            xml.Position = 0;
            // By default the reader keeps the empty id as read.
            Assert.Equal(Guid.Empty, new DocumentReader().Read(xml).Id);
            xml.Position = 0;
            // Only with CreateNewGuidIfNotExists set does the three-argument Read assign a
            // non-empty id.
            Assert.NotEqual(Guid.Empty, new DocumentReader { CreateNewGuidIfNotExists = true }.Read(xml, null, null).Id);
        }

        [Fact]
        public void PagedExportReadsBackDocumentAndThumbnail()
        {
            var data = Export();
            // A file URL for the exported streaming assets, the form the paged reader is given
            // here.
            var root = "file://" + data + "/StreamingAssets/Dornetro/";

            // Play.Await waits for the callback. An exported id reads back equal to the repository
            // document, and a random new id yields null.
            var paged = Play.Await<Document>(done => PagedAssetsHelper.ReadPagedDocument(Behaviour(), root, PagedAssetsHelper.GetPath("aspect", MaleBody), done));
            Assert.Equal(Xml(Sample("aspect", MaleBody)), Xml(paged));
            Assert.Null(Play.Await<Document>(done => PagedAssetsHelper.ReadPagedDocument(Behaviour(), root, PagedAssetsHelper.GetPath("aspect", Guid.NewGuid()), done)));

            var thumbnail = PagedAssets.GetThumbnail(MaleBody, Path.Combine(data, "StreamingAssets", "Dornetro", PagedAssetsHelper.Folder, "aspect"));
            // The exported thumbnail is 8 pixels wide and holds the same bytes as the document's
            // thumbnail.png.
            Assert.Equal(8, thumbnail.Width);
            Assert.Equal(Sample("aspect", MaleBody).Images.Single(i => i.Name == "thumbnail.png").Data, thumbnail.Data);
            // As the app reads it on its device, from the package.
            var bytes = Play.Await<byte[]>(done => PagedAssetsHelper.Unpaged.Read(Behaviour(), Application.streamingAssetsPath + "/Dornetro/" + PagedAssetsHelper.GetPath("aspect", MaleBody) + "/thumbnail.bin", false, done));
            // Bytes read through Unpaged decode to the same thumbnail data.
            Assert.Equal(thumbnail.Data, PagedAssets.GetThumbnail(new MemoryStream(bytes)).Data);
        }

        [Fact]
        public void ExportMakesItsOutputFolderWhenItIsMissing()
        {
            // This folder is deliberately not created before the export.
            var output = Path.Combine(temp, "paged", "aspect");

            PagedAssets.CreateAsset(new StringBuilder(), Path.Combine(Repository("aspect"), "registry.xml"), Path.Combine(output, "registry.xml"));

            Assert.True(File.Exists(Path.Combine(output, "registry.xml")));
            // Each document becomes a folder named by its id plus the document extension.
            Assert.True(Directory.Exists(Path.Combine(output, MaleBody + Document.Extension)));
        }

        [Fact]
        public void DocumentLargerThanASliceIsJoinedFromItsSlices()
        {
            var document = Document.CreateEmpty();
            // 700 by 700 random pixels, seeded, are large enough that index.bin spills into a
            // numbered slice .001.
            var image = new Image(700, 700) { Name = "large.png" };
            new System.Random(1).NextBytes(image.Data);
            document.Images.Add(image);
            var output = Path.Combine(temp, "paged");
            Directory.CreateDirectory(output);

            PagedAssets.CreateItem(new StringBuilder(), document, output);
            var folder = Path.Combine(output, document.Id + Document.Extension);
            Assert.True(File.Exists(Path.Combine(folder, "index.bin.001")));

            using (var xml = new PagedStream(folder + "/index.xml"))
            {
                // PagedStream reads index.xml, and ReadAllBytes joins the index.bin slices. The
                // image must come back byte for byte.
                var read = new DocumentReader().Read(xml, PagedStream.ReadAllBytes("file://" + folder + "/index.bin"), output);
                Assert.Equal(image.Data, read.Images[0].Data);
            }
            // With no slices at all, ReadAllBytes returns null.
            Assert.Null(PagedStream.ReadAllBytes(folder + "/missing.bin"));
        }

        [Fact]
        public void RegistrarReadsTheRegistryOfTheStreamingAssetsStyle()
        {
            Export();
            DornetroAssetSettingsHelper.Set(new DornetroAssetSettings { Style = AssetStyle.StreamingAssets });
            DocumentRegistrar.ForceUnloadAllDornetroPagedAssets();
            var registrar = DocumentRegistrar.DornetroPagedAssets("aspect");
            Assert.False(DocumentRegistrar.IsSynchronousLoading);
            // Awake reports null on success. That is mapped to an exception named none so Await
            // receives a value.
            var error = Play.Await<Exception>(done => registrar.Awake(Behaviour(), i => done(i ?? new Exception("none"))));
            Assert.Equal("none", error.Message);
            Assert.True(registrar.Available);
            // 22 is the number of items in the sample's aspect registry.
            Assert.Equal(22, registrar.Items.Count);
            Assert.Contains(registrar.Items, i => i.Id == MaleBody && i.Gender == Gender.Male);
            Assert.Contains(registrar.Items, i => i.Folder != null && i.Folder.Keywords == "aspect,hair");
        }

        [Fact]
        public void RegistrarReadsItsRegistryAgainOnAForcedReload()
        {
            var folder = Path.Combine(Export(), "StreamingAssets", "Dornetro", PagedAssetsHelper.Folder);
            DornetroAssetSettingsHelper.Set(new DornetroAssetSettings { Style = AssetStyle.StreamingAssets });
            DocumentRegistrar.ForceUnloadAllDornetroPagedAssets();
            var registrar = DocumentRegistrar.DornetroPagedAssets("aspect");
            Play.Await<Exception>(done => registrar.Awake(Behaviour(), done));
            // Overwrites the aspect registry with the animation one, so a reload can be recognised
            // by its items.
            File.Copy(Path.Combine(folder, "animation", "registry.xml"), Path.Combine(folder, "aspect", "registry.xml"), true);

            // The third argument forces a new read. The animation items appear and the male body
            // is gone.
            Play.Await<Exception>(done => registrar.Awake(Behaviour(), done, true));

            Assert.Contains(registrar.Items, i => i.Name == "DanceClap");
            Assert.DoesNotContain(registrar.Items, i => i.Id == MaleBody);
        }

        [Fact]
        public void RegistrarWithoutItsRegistryHasNoItems()
        {
            Export();
            DornetroAssetSettingsHelper.Set(new DornetroAssetSettings { Style = AssetStyle.StreamingAssets });
            DocumentRegistrar.ForceUnloadAllDornetroPagedAssets();

            // With no registry for the kind, Items is null rather than an empty list.
            Assert.Null(DocumentRegistrar.DornetroPagedAssets("missing").Items);
        }

        [Fact]
        public void RepositorySubfolderOfADocumentInTheRootIsTheRoot()
        {
            // A document's subfolder is the folder that contains it. For a document directly in
            // the repository root, it is the root itself.
            Assert.Equal(DornetroRepository.RelativePath + "/sub", DornetroRepository.GetRepositorySubfolder(DornetroRepository.RelativePath + "/sub/test.fren", false));
            Assert.Equal(DornetroRepository.RelativePath, DornetroRepository.GetRepositorySubfolder(DornetroRepository.RelativePath + "/test.fren", false));
        }
    }
}
