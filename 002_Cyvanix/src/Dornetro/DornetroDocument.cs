/*
 * Loads avatar, aspect and animation documents, hands them to the models this component drives,
 * and forwards shader, gamma, animation and sequence settings to each DornetroModel in its list. A
 * typical avatar load raises DocumentUpdating, reads the document (a WWW coroutine, a synchronous
 * DocumentZip read, or PagedAssetsHelper.ReadPagedDocument with a callback), may convert
 * coordinates, and then calls UpdateInfo. UpdateInfo runs Convert and then FinishUpdateInfo, and
 * FinishUpdateInfo raises DocumentUpdated. The paged flag chooses between the paged and non-paged
 * readers, and the stopwatch times an avatar load from its start until FinishUpdateInfo. Paths
 * come from DornetroPagedAssetsUri, which depends on the asset style and the platform.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using UnityEngine;
using System.Linq;
using System.Diagnostics;

namespace Cyvanix.Dornetro
{
    [ExecuteInEditMode, AddComponentMenu("Dornetro/DornetroDocument")]
    public partial class DornetroDocument : MonoBehaviour
    {
        /// <summary>
        /// Dornetro/Basic のシェーダ。
        /// </summary>
        [HideInInspector]
        public Shader defaultShader;
        /// <summary>
        /// Dornetro/Unlit のシェーダ。
        /// </summary>
        [HideInInspector]
        public Shader unlitShader;

        /// <summary>
        /// Set to true by LoadAspectFromAsset and LoadAnimationFromAsset, and nothing here sets it
        /// back. While it is true, LoadAvatarDocument and LoadSequenceDocument read through
        /// PagedAssetsHelper instead of WWW or DocumentZip, and the Android jar root is not used.
        /// </summary>
        private bool paged = false;

        /// <summary>
        /// Holds the last document read on the non-paged path of LoadSequenceDocument. Its first
        /// animation, if any, is passed to SetAnimation.
        /// </summary>
        Document sequenceDocument;
        /// <summary>
        /// Read once by Initialize from Awake. A null or empty value skips that load; sequencePath
        /// works the same way for LoadSequence.
        /// </summary>
        [HideInInspector]
        public string initialAvatarPath;
        [HideInInspector]
        public string sequencePath;
        /// <summary>
        /// Only copied to the models when ApplyGammaValue is called, so changing this field alone
        /// does not affect models that already exist.
        /// </summary>
        [HideInInspector]
        public float GammaValue = 0.9f;

        /// <summary>
        /// When true, LoadAspect collects integration output in a StringBuilder and writes it with
        /// Debug.Log if it is not empty.
        /// </summary>
        public bool Logging;

        public bool UseMorphNormals;

        private readonly DocumentLoader loader;
        /// <summary>
        /// Reset and started by LoadAvatarDocument and started again in Awake. FinishUpdateInfo
        /// stops it and puts the elapsed seconds in its log message.
        /// </summary>
        private readonly Stopwatch stopwatch = new Stopwatch();
        private Animation dornetroAnimationForModel;
        private Texture2D defaultTexture;
        public bool AutoInvisible = true;
        public bool AutoVisible = true;
        /// <summary>
        /// Replaced only on the non-paged, non-Android path of LoadAvatarDocument. Paged and WWW
        /// loads pass their document straight to UpdateInfo, so FinishUpdateInfo's model count and
        /// SaveDornetroDocument keep reading this field.
        /// </summary>
        Document avatarDocument = Document.CreateEmpty();
        private readonly RenderingContext context = new RenderingContext();

        public DornetroPhysics Physics;

        /// <summary>
        /// The loader is built here and not in a field initializer because it needs this, which a
        /// field initializer cannot reference.
        /// </summary>
        public DornetroDocument() {
            this.loader = new DocumentLoader(this);
        }

        /// <summary>
        /// The add and remove accessors lock on this, so handlers added from several threads are
        /// not lost. The load methods raise DocumentUpdating when they start and DocumentUpdated
        /// from FinishUpdateInfo or from their failure paths.
        /// </summary>
        private Action documentUpdating;
        public event Action DocumentUpdating
        {
            add { lock (this) documentUpdating += value; }
            remove { lock (this) documentUpdating -= value; }
        }
        private Action documentUpdated;
        public event Action DocumentUpdated
        {
            add { lock (this) documentUpdated += value; }
            remove { lock (this) documentUpdated -= value; }
        }

        /// <summary>
        /// In this class it is assigned only by LoadAspect, once integration has finished.
        /// </summary>
        public Document IntegratedModelDocument
        {
            get; protected set;
        }


        public void Start()
        {
        }

        /// <summary>
        /// Builds a new document whose single avatar holds only the given aspect. Integration
        /// reports back through the callback, and an exception it passes in is logged without
        /// stopping the document from being published and shown.
        /// </summary>
        public void LoadAspect(AvatarAspect aspect)
        {
            documentUpdating._(i => i.Invoke());

            Document document = Document.CreateEmpty();
            Avatar avatar = new Avatar { Aspects = new List<AvatarAspect> { aspect } };
            // CreateEmpty may leave Avatars null, so a list is created. It is cleared before the
            // add so the new avatar is its only entry.
            if (document.Avatars == null)
            {
                document.Avatars = new List<Avatar>(1);
            }
            document.Avatars.Clear();
            document.Avatars.Add(avatar);
            if (loader == null)
            {
                UnityEngine.Debug.LogError("loader is null.");
                documentUpdated._(i => i.Invoke());
                return;
            }

            StringBuilder log = !this.Logging ? null : new StringBuilder();
            Stopwatch sw = !this.Logging ? null : new Stopwatch();
            if (sw != null)
            {
                sw.Start();
            }
            AvatarIntegrator.IntegrateModel(this.loader, document, log, ex =>
            {
                if (sw != null)
                {
                    sw.Stop();
                }
                // Conversion runs before the document is published, so DocumentUpdated handlers
                // see converted coordinates.
                if (CoordinateHelper.Use)
                {
                    CoordinateHelper.ConvertCoordinate(document);
                }

                if (log != null && log.Length > 0)
                {
                    UnityEngine.Debug.Log(log);
                }

                ShowLogException(ex);

                // Published before UpdateInfo, whose DocumentUpdated handlers read it; since
                // UpdateInfo may run as a coroutine, models may not be rebuilt yet when this is
                // visible.
                this.IntegratedModelDocument = document;

                // The file name is empty and useFileInfo is false, so FinishUpdateInfo logs the
                // stopwatch message and does not look up a file.
                string root = DornetroPagedAssetsUri;
                this.UpdateInfo(document, root, string.Empty, false);
            });
        }

        public void LoadAspectFromAsset(Guid id)
        {
            documentUpdating._(i => i.Invoke());

            // The flag must be set before LoadAvatarDocument runs, because that method takes the
            // PagedAssetsHelper branch only while paged is true.
            paged = true;
            var path = PagedAssetsHelper.GetPath("aspect", id);

            LoadAvatarDocument(path);
        }

        public void LoadAnimationFromAsset(Guid id)
        {
            paged = true;
            // The path is passed on directly; sequencePath is not changed.
            var path = PagedAssetsHelper.GetPath("animation", id);

            Do(LoadSequenceDocument(DornetroPagedAssetsUri, path));
        }

        /// <summary>
        /// Initialize may start loads, and only afterwards does the stopwatch begin timing for
        /// FinishUpdateInfo.
        /// </summary>
        void Awake() {
            Initialize();
            stopwatch.Start();
        }

        void OnDestroy()
        {
            // Unload calls Destroy in play mode and DestroyImmediate in edit mode, because Unity
            // allows only DestroyImmediate outside play mode.
            Unload(defaultTexture);
            defaultTexture = null;

            RemoveModels();
        }

        static void Unload(UnityEngine.Object item) {
            if (Application.isPlaying) {
                UnityEngine.Object.Destroy(item);
            }
            else {
                UnityEngine.Object.DestroyImmediate(item);
            }
        }

        /// <summary>
        /// Destroys model components found under this object as well as those tracked in models.
        /// The list is then cleared, so later calls that loop over DornetroModels do not reach
        /// destroyed components.
        /// </summary>
        void RemoveModels() {
            foreach (var model in this.GetComponentsInChildren<DornetroModel>()) {
                Unload(model);
            }

            foreach (var model in this.models) {
                Unload(model);
            }
            models.Clear();
        }

        public void Initialize()
        {
            // Shader.Find runs only when the inspector left the field empty. If the shader is
            // still missing, an error is logged, Debug.DebugBreak is called, and Initialize goes
            // on with a null shader.
            if (defaultShader == null) {
                defaultShader = Shader.Find("Dornetro/Basic");
            }
            if (defaultShader == null)
            {
                UnityEngine.Debug.LogError("Dornetro/Basic shader not found.");
                UnityEngine.Debug.DebugBreak();
            }

            if (unlitShader == null) {
                unlitShader = Shader.Find("Dornetro/Unlit");
            }
            if (unlitShader == null)
            {
                UnityEngine.Debug.LogError("Dornetro/Unlit shader not found.");
                UnityEngine.Debug.DebugBreak();
            }

            // The avatar load starts before the sequence load. Either can finish through a
            // coroutine or callback, so their completion order depends on the path each one takes.
            if (!string.IsNullOrEmpty(initialAvatarPath)) {
                LoadAvatarDocument(initialAvatarPath);
            }
            if (!string.IsNullOrEmpty(sequencePath)) {
                LoadSequence();
            }
        }

        /// <summary>
        /// Starts the enumerator through DornetroHelper.Run with this behaviour as its host.
        /// </summary>
        void Do(IEnumerator e) {
            DornetroHelper.Run(this, e);
        }

        /// <summary>
        /// DornetroModels returns this list itself, not a copy. The per-model setters below affect
        /// only the models that are in it when they are called.
        /// </summary>
        private readonly List<DornetroModel> models = new List<DornetroModel>();
        public List<DornetroModel> DornetroModels { get { return this.models; } }

        public void ResetBones() {
            foreach (var i in DornetroModels) {
                i.ResetBones();
            }
        }

        public void ApplyShader()
        {
            foreach (var i in DornetroModels) {
                i.defaultShader = defaultShader;
                i.unlitShader = unlitShader;
                i.ApplyShader();
            }
        }

        public void ApplyGammaValue()
        {
            foreach (var i in DornetroModels)
            {
                i.GammaValue = this.GammaValue;
                i.ApplyGammaValue();
            }
        }

        public void SetAnimationBlend(Animation previousAnimation, float previousAnimationTime, float amount) {
            foreach (var i in DornetroModels) {
                i.dornetroPreviousAnimation = previousAnimation;
                i.SetPreviousAnimationTime(previousAnimationTime);
                i.dornetroAnimationBlendAmount = amount;
            }
        }

        public void SetAnimation(Animation animation)
        {
            dornetroAnimationForModel = animation;
            if (animation != null) {
                ShowLog("animation: " + animation.Name);
            }
            else {
                ShowLog("animation: none");
            }
            // Every model gets the same animation, or null to clear it, and each model's
            // Player.Sequencer is disabled. SetSequence is the method that gives models a sequence
            // instead.
            DornetroModels.ForEach(i => { i.dornetroAnimation = animation; i.Player.Sequencer.Enabled = false; });
        }

        public void SetAnimationTime(float time)
        {
            foreach (var i in DornetroModels)
            {
                i.SetAnimationTime(time);
            }
        }
        public void SetLocalTimeScale(float localTimeScale)
        {
            foreach (var i in DornetroModels)
            {
                i.LocalTimeScale = localTimeScale;
            }
        }

        void LoadPagedSequenceDocument(string root, string path)
        {
            // The reader takes this behaviour as its host, and the callback may run later, after
            // this method has returned.
            PagedAssetsHelper.ReadPagedDocument(this, root, path, result =>
            {
                // A missing document sets nothing; one with no animations sets none, as the path
                // below does.
                result._(i => SetAnimation(i.Animations.FirstOrDefault()));
            });
        }

        IEnumerator LoadSequenceDocument(string root, string path)
        {
            ShowLog(string.Format("root:{0} path:{1} paged:{2}", root, path, paged));
            if (paged)
            {
                LoadPagedSequenceDocument(root, path);
                yield break;
            }
            ShowLog("LoadSequenceDocument 0");


            if (!root.StartsWith("file://"))
            {
                root = "file://" + root;
            }
            var www = new UnityEngine.WWW(root + path);
            yield return www;

            ShowLog("LoadSequenceDocument 1");

            using (www)
            using (var stream = new MemoryStream(www.bytes))
            {
                // The container is read with index.xml and index.bin as the entry names, using the
                // root as its base.
                sequenceDocument = DocumentZip.ReadDocument(stream, "index.xml", "index.bin", root, true);
            }
            SetAnimation(sequenceDocument.Animations.FirstOrDefault());
        }

        public void LoadSequence()
        {
            ShowLog("Load Animation");
            Do(LoadSequenceDocument(DornetroPagedAssetsUri, sequencePath));
        }

        /// <summary>
        /// Guid.Empty is answered at once with null, before any read. Otherwise the result arrives
        /// later from the paged reader's callback: null for a missing document, or the first
        /// animation, converted when CoordinateHelper.Use is set. This method does not change the
        /// models or the paged flag.
        /// </summary>
        public void LoadAnimation(Guid id, Action<Animation> result)
        {
            if (id == Guid.Empty)
            {
                result(null);
                return;
            }
            var root = DornetroPagedAssetsUri;
            var path = PagedAssetsHelper.GetPath("animation", id);

            PagedAssetsHelper.ReadPagedDocument(this, root, path, document =>
            {
                if (document == null)
                {
                    result(null);
                    return;
                }

                var animation = document.Animations.FirstOrDefault();
                if (animation != null)
                {
                    if (CoordinateHelper.Use)
                    {
                        animation = CoordinateHelper.ConvertCoordinate(animation);
                    }
                }
                result(animation);
            });
        }

        /// <summary>
        /// Used by LoadAvatarDocument for the non-paged Android root. It ends in UpdateInfo with
        /// useFileInfo false, and the path is used as the file name in the log.
        /// </summary>
        IEnumerator Load(string root, string path)
        {
            documentUpdating._(i => i.Invoke());

            if (!root.StartsWith("file://"))
            {
                root = "file://" + root;
            }
            var www = new UnityEngine.WWW(root + path);
            yield return www;

            Document document;
            // The whole response is buffered in memory before parsing. A failed read still
            // completes the pair opened by DocumentUpdating.
            try
            {
                using (www)
                using (var stream = new MemoryStream(www.bytes))
                {
                    document = DocumentZip.Load(stream, root);
                }
            }
            catch (Exception ex)
            {
                ShowLogException(ex);
                documentUpdated._(i => i.Invoke());
                yield break;
            }

            UpdateInfo(document, root, path, false);
        }

        void UpdateInfo(Document document, string root, string fileName, bool useFileInfo)
        {
            Do(UpdateInfoRoutine(document, root, fileName, useFileInfo));
        }

        /// <summary>
        /// Every step of Convert is yielded before FinishUpdateInfo begins, so DocumentUpdated is
        /// raised only after the conversion has finished.
        /// </summary>
        IEnumerator UpdateInfoRoutine(Document document, string root, string fileName, bool useFileInfo) {
            foreach (var i in DornetroHelper.Pass(Convert(document))) {
                yield return i;
            }

            foreach (var i in DornetroHelper.Pass(FinishUpdateInfo(root, fileName, useFileInfo)))
            {
                yield return i;
            }
        }

        IEnumerator FinishUpdateInfo(string root, string fileName, bool useFileInfo) {
            if (!useFileInfo) {
                stopwatch.Stop();
                ShowLog(string.Format(
                    "path = {3}\r\nfile name = {4}\r\nmodels = {5}\r\nelapsed time = {6} [sec]\r\n",
                    null, null, null, root, fileName, avatarDocument.Models.Count, stopwatch.Elapsed.TotalSeconds));
            }
            else {
                if (root.StartsWith("file://")) {
                    root = root.Substring(7);
                }
                FileInfo info = null;
                info = new FileInfo(root + fileName);
                if (!info.Exists) {
                    info = null;
                }

                stopwatch.Stop();
                ShowLog(string.Format(
                    "read document file size = {0} bytes\r\nlast write time = {1}\r\npath = {3}\r\nfile name = {4}\r\nmodels = {5}\r\nelapsed time = {6} [sec]",
                    "N/A", "N/A", null, root, fileName, avatarDocument.Models.Count, stopwatch.Elapsed.TotalSeconds
                    ));
            }

            documentUpdated._(i => i.Invoke());
            yield return null;
        }

        /// <summary>
        /// The document is a folder made of two entries under root plus fileName. For example, root
        /// "Dornetro/" and fileName "x" read "Dornetro/x/index.xml" as a paged stream and all bytes
        /// of "Dornetro/x/index.bin". The stream is disposed after the reader returns.
        /// </summary>
        public static Document ReadPagedDocument(string root, string fileName)
        {
            var url = root + fileName;
            using (var ps = new PagedStream(url + "/index.xml"))
            {
                var index = PagedStream.ReadAllBytes(url + "/index.bin");
                var reader = new DocumentReader();
                return reader.Read(ps, index, root);
            }
        }

        public void LoadAvatarDocument(string fileName) 
        {
            try {
                stopwatch.Reset();
                stopwatch.Start();
                documentUpdating._(i => i.Invoke());

                string root;

                // A non-paged load on Android goes through a WWW coroutine with a jar root that
                // points at the package's assets folder, not at the Dornetro subfolder.
                if (!paged && Application.platform == RuntimePlatform.Android)
                {
                    root = "jar:file://" + Application.dataPath + "!/assets/";
                    this.Do(this.Load(root, fileName));
                }
                else
                {
                    root = DornetroPagedAssetsUri;

                    if (paged)
                    {
                        PagedAssetsHelper.ReadPagedDocument(this, root, fileName, result =>
                        {
                            // A missing document still completes the pair opened by
                            // DocumentUpdating.
                            if (result == null)
                            {
                                documentUpdated._(i => i.Invoke());
                                return;
                            }
                            if (CoordinateHelper.Use)
                            {
                                CoordinateHelper.ConvertCoordinate(result);
                            }

                            this.UpdateInfo(result, root, fileName, false);
                        });
                    }
                    else
                    {
                        // Synchronous read; its result replaces avatarDocument, and useFileInfo
                        // true makes FinishUpdateInfo look up the file on disk.
                        avatarDocument = DocumentZip.Load(root + fileName, root);
                        this.UpdateInfo(avatarDocument, root, fileName, true);
                    }
                }
            }
            catch (Exception ex) {
                ShowLogException(ex);
                // A failed load still completes the pair opened by DocumentUpdating.
                documentUpdated._(i => i.Invoke());
            }
        }

        /// <summary>
        /// Writes avatarDocument to MyAvatar.fren, under /sdcard on Android and in the working
        /// directory elsewhere. The document's Name is set to that path before it is saved.
        /// </summary>
        void SaveDornetroDocument()
        {
            try {
                string tempPath;
                if (Application.platform == RuntimePlatform.Android)
                {
                    tempPath = "/sdcard/MyAvatar.fren";
                }
                else
                {
                    tempPath = "MyAvatar.fren";
                }
                avatarDocument.Name = tempPath;
                DocumentZip.Save(avatarDocument, tempPath, true);
                UnityEngine.Debug.Log("Saved " + avatarDocument.Name);
                ShowLog(string.Format("created Document file size = {0} bytes\nlast write time = {1}",
                    "N/A", "N/A"));
            }
            catch (Exception ex) {
                // ShowLog always returns true, so the exception is logged here and not thrown.
                ShowLogException(ex);
                if (!ShowLog(ex.ToString()))
                    throw;
            }
        }


        /// <summary>
        /// The message is dropped, so every ShowLog call in this class produces no output.
        /// </summary>
        static bool ShowLog(string message) {
            return true;
        }

        static void ShowLogException(Exception ex) {
            if (ex != null) {
                UnityEngine.Debug.LogException(ex);
            }
        }

        public static string DornetroPagedAssetsPath
        {
            get
            {
                if (DocumentRegistrar.IsResourcesStyle)
                {
                    return "Dornetro/";
                }
                else
                {
                    switch (Application.platform)
                    {
                        case RuntimePlatform.Android:
                            return "jar:file://" + Application.dataPath + "!/assets/Dornetro/";
                        case RuntimePlatform.IPhonePlayer:
                            return Application.dataPath + "/Raw/Dornetro/";
                        case RuntimePlatform.OSXWebPlayer:
                        case RuntimePlatform.WindowsWebPlayer:
                            return Application.absoluteURL.Substring(0, Application.absoluteURL.LastIndexOf('/') + 1) + "StreamingAssets/Dornetro/";
                        default:
                            return Application.streamingAssetsPath + "/Dornetro/";
                    }
                }
            }
        }

        public static string DornetroPagedAssetsUri
        {
            get
            {
                if (DocumentRegistrar.IsResourcesStyle)
                {
                    return "Dornetro/";
                }
                else
                {
                    switch (Application.platform)
                    {
                        case RuntimePlatform.Android:
                            return "jar:file://" + Application.dataPath + "!/assets/Dornetro/";
                        case RuntimePlatform.IPhonePlayer:
                            return "file://" + Application.dataPath + "/Raw/Dornetro/";
                        case RuntimePlatform.OSXWebPlayer:
                        case RuntimePlatform.WindowsWebPlayer:
                            return Application.absoluteURL.Substring(0, Application.absoluteURL.LastIndexOf('/') + 1) + "StreamingAssets/Dornetro/";
                        default:
                            return "file://" + Application.streamingAssetsPath + "/Dornetro/";
                    }
                }
            }
        }

        public void Say(Animation animation, bool immediate = false)
        {
            DornetroModels.ForEach(model => model.Say(animation, immediate));
        }

        /// <summary>
        /// Note names are resolved against the given document first, so each model receives notes
        /// that already refer to animation objects.
        /// </summary>
        public void SetSequence(AnimationSequence sequence, Document animationsDocument)
        {
            ResolveAnimations(animationsDocument, sequence);
            DornetroModels.ForEach(i => i.SetSequence(sequence));
        }

        /// <summary>
        /// Each note gets the first animation whose Name equals its own, or null when there is no
        /// match. If the document has no animation list, every note is cleared.
        /// </summary>
        public static void ResolveAnimations(Document document, AnimationSequence sequence)
        {
            if (sequence == null) {
                throw new ArgumentNullException("sequence");
            }
            if (sequence.Notes == null) {
                throw new ArgumentNullException("sequence.Notes");
            }
            if (document.Animations == null) {
                foreach (var note in sequence.Notes) {
                    note.Animation = null;
                }
                return;
            }
            foreach (var note in sequence.Notes) {
                note.Animation = document.Animations.Find(item => item.Name == note.Name);
            }
        }

        /// <summary>
        /// Forwards the request to each tracked model.
        /// </summary>
        public void RefreshRigidbodies()
        {
            if (models != null)
            {
                models.ForEach(i => i.RefreshRigidbodies());
            }
        }
    }
}
