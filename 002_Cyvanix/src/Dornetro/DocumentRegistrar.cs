using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using UnityEngine;

namespace Cyvanix.Dornetro
{
    /// <summary>
    /// List of Dornetro Documents.
    /// </summary>
    public sealed class DocumentRegistrar
    {
        /// <summary>
        /// Path evaluator.
        /// </summary>
        public delegate string PathEvaluatorDelegate();

        /// <summary>
        /// Registry cache.
        /// </summary>
        private    DocumentRegistry      registry;

        /// <summary>
        /// Path cache.
        /// </summary>
        private    string                path;

        public PathEvaluatorDelegate     PathEvaluator;

        /// <summary>
        /// False = resources style.
        /// </summary>
        public static bool AsynchronousLoadingOnResourcesStyle = true;

        /// <summary>
        /// Awoke action.
        /// </summary>
                  event Action           awokeActions;

        /// <summary>
        /// Editing state cache.
        /// </summary>
        private    volatile bool awoke;
                   volatile bool loading;

        /// <summary>
        /// Editing sync object.
        /// </summary>
        private   RegistryEditor    editor;

        /// <summary>
        /// Last modified time cache.
        /// </summary>
        private    DateTime lastWriteTime = DateTime.MinValue;

        private DocumentRegistrar()
        {
        }

        /// <summary>
        /// Accessor for the registry cache.
        /// </summary>
        private    DocumentRegistry Registry
        {
            get
            {
                return registry;
            }

            set
            {
                registry = value;
            }
        }

        /// <summary>
        /// For sub threading.
        /// </summary>
        /// <param name="action"></param>
        private    void SetAwokeAndDo(Action<Exception> action, Exception ex = null)
        {
            // The callback is queued before SetAwoke runs. SetAwoke then flushes the queue, so the
            // callback runs exactly once, after awoke is true and loading is false, and it
            // receives the load exception.
            action._(i =>
            {
                DoAfterAwoke(() => i(ex));
            });
            SetAwoke();
        }
        
        /// <summary>
        /// For sub threading.
        /// </summary>
        private    void SetAwoke()
        {
            lock (this)
            {
                awoke = true;
                loading = false;
                // This runs under the same lock as DoAfterAwoke, so a waiter is either queued
                // before the flush or runs directly. It is never lost.
                DoAwokeActions();
            }
        }

        /// <summary>
        /// Do awoke actions.
        /// </summary>
        private    void DoAwokeActions()
        {
            // Each callback runs on its own, so one that throws is logged and the rest still run.
            if (awokeActions != null)
                foreach (Action action in awokeActions.GetInvocationList())
                    try
                    {
                        action();
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError(ex);
                    }
            // Clearing the queue after the flush means each queued action runs at most once.
            awokeActions = null;
        }
        
        /// <summary>
        /// For sub threading.
        /// </summary>
        /// <param name="action"></param>
        public     void DoAfterAwoke(Action action)
        {
            if(action == null)
                return;
            lock (this)
            {
                // An action runs immediately only when awoke is true and loading is false.
                // Otherwise it waits for the next SetAwoke.
                if (awoke && !loading)
                    action();
                else
                    awokeActions += action;
            }
        }

        /// <summary>
        /// True if this style is synchronous style.
        /// </summary>
        public static bool IsSynchronousLoading
        {
            get
            {
                // Resources is synchronous only when AsynchronousLoadingOnResourcesStyle is false.
                // Any other style, StreamingAssets among them, loads through the coroutine, the
                // only place that reads its file.
                return DornetroAssetSettingsHelper.Style == AssetStyle.Resources &&
                       !AsynchronousLoadingOnResourcesStyle;
            }
        }

        /// <summary>
        /// True if this style is Resources style.
        /// </summary>
        public static bool        IsResourcesStyle
        {
            get
            {
                return DornetroAssetSettingsHelper.Style == AssetStyle.Resources;
            }
        }

        /// <summary>
        /// Extension of this style.
        /// </summary>
        public static string      InnerExtension
        {
            get
            {
                // Resources style keeps text assets with a ".bytes" extension. Other styles use
                // the file name as is.
                return IsResourcesStyle ? ".bytes" : string.Empty;
            }
        }

        /// <summary>
        /// Prefix path part.
        /// </summary>
        public static string      AssetsPath
        {
            get
            {
                return IsResourcesStyle ? PagedAssetsHelper.ResourcesPath : PagedAssetsHelper.StreamingAssetsPath;
            }
        }

        /// <summary>
        /// Returns true if this registry is ready.
        /// </summary>
        public     bool Available
        {
            get
            {
                // While playing, the registry counts as unavailable until Awake has completed. In
                // the editor, it depends only on whether Get() succeeds.
                if(Application.isPlaying && !awoke)
                    return false;
                return Get() != null;
            }
        }

        /// <summary>
        /// Retrieves invalid ids from a dependency object.
        /// </summary>
        /// <param name="dependency">dependency object.</param>
        public IEnumerable<Guid> InvalidIds(DornetroDocumentDependency dependency)
        {
            // When the registry is loaded, only dependency ids not listed in Items are returned.
            // Without a registry, every dependency id counts as invalid, and a null list yields an
            // empty sequence.
            if(Available && Items != null)
                return dependency.DependedDornetroDocuments.Except(Items.Select(i => i.Id));
            return dependency.DependedDornetroDocuments ?? Enumerable.Empty<Guid>();
        }

        /// <summary>
        /// Edits registry. Call this function with using-statement.
        /// </summary>
        /// <param name="save">False for discard edited registry.</param>
        public RegistryEditor       Edit(bool save = true)
        {
            // Only one editor may be open at a time. A second Edit before Dispose throws.
            if (editor != null)
                throw new InvalidOperationException();
            lock (this)
                return editor = new RegistryEditor(this, save);
        }

        /// <summary>
        /// Ends edit.
        /// </summary>
        /// <param name="registry">Sane registry.</param>
        /// <param name="save">False for discard registry.</param>
        void EndEdit(DocumentRegistry registry, bool save = true)
        {
            lock (this)
            {
                // The editor slot is released even when save is false, so a discarded edit still
                // allows a new Edit.
                editor = null;
                if (save)
                    Save(registry);
            }
        }

        /// <summary>
        /// Special Dornetro repository on Assets folder. On receiver project, inner assemblies must refer this variable.
        /// On Dornetro engine project, should not refer to it.
        /// </summary>
        public    static readonly DocumentRegistrar DornetroRepository = new DocumentRegistrar { PathEvaluator = () => Cyvanix.Dornetro.DornetroRepository.RelativePath + "/registry.xml" };

        /// <summary>
        /// Items of this registry.
        /// </summary>
        public      List<DocumentLink> Items
        {
            get
            {
                // Null while the registry is missing or failed to load, as Get() gives then.
                return Get()._(i => i.Items);
            }
        }

        /// <summary>
        /// For sub string only.
        /// Postponed awake.
        /// </summary>
        /// <param name="behaviour"></param>
        /// <param name="result"></param>
        public      void Awake(MonoBehaviour behaviour, Action<Exception> result, bool forceReload = false)
        {
            lock (this)
            {
                // Callers arriving while a load is in progress are queued. They get a null
                // exception even if that load later fails. A forced reload goes on past an awoken
                // registrar.
                if (awoke && !forceReload)
                {
                    if (result != null)
                        result(null);
                    return;
                }
                if (loading)
                {
                    if (result != null)
                        DoAfterAwoke(() => result(null));
                    return;
                }
            }
            // This check runs outside the lock and needs both awoke and a cached registry. It is
            // skipped when forceReload is true.
            if (!forceReload && awoke && Registry != null)
            {
                if (result != null)
                    result(null);
                return;
            }

            if (IsSynchronousLoading)
            {
                lastWriteTime = DateTime.MinValue;
                // Synchronous styles read the registry lazily through Get(), so no data is loaded
                // here: the registrar is only marked awake and the callback is queued to run after
                // that.
                SetAwokeAndDo(result);
                return;
            }

            // Clearing the cache and setting loading before the coroutine starts makes Available
            // false and makes DoAfterAwoke queue callers until SetAwoke runs.
            Registry = null;
            lastWriteTime = DateTime.MinValue;
            loading = true;
            awoke = false;
            behaviour.Run(LoadRoutine(result));
        }

        /// <summary>
        /// Path for WWW class.
        /// </summary>
        static string        ForWWW(string path)
        {
            if (path.StartsWith("jar:"))
                return path;
            if (path.StartsWith("file://"))
                return path;
            if (path.Contains("://"))
                return path;
            return "file://" + path;
        }

        /// <summary>
        /// A function for loading in sub thread.
        /// </summary>
        /// <param name="result"></param>
        IEnumerator         LoadRoutine(Action<Exception> result)
        {
            var path = Path;
            // Resources style loads the asset in the first frame with no yield; only the WWW
            // branch actually waits.
            if (IsResourcesStyle)
            {
                var textAsset = Resources.Load<TextAsset>(path);
                if (textAsset == null)
                    SetAwokeAndDo(result, new FileNotFoundException(path));
                else
                    try
                    {
                        using (var stream = new MemoryStream(textAsset.bytes))
                            Registry = DocumentRegistryReader.Read(stream);
                        SetAwokeAndDo(result);
                    }
                    catch (Exception ex)
                    {
                        Debug.LogWarning(ex);
                        SetAwokeAndDo(result, ex);
                    }
                yield break;
            }

            using (var www = new WWW(ForWWW(path)))
            {
                // The coroutine resumes here when the download finishes. A failed download
                // surfaces as an exception from the read below and is passed to the callback.
                yield return www;
                try
                {
                    using (var stream = new MemoryStream(www.bytes))
                        Registry = DocumentRegistryReader.Read(stream);
                    SetAwokeAndDo(result);
                }
                catch (Exception ex)
                {
                    Debug.LogWarning(ex);
                    SetAwokeAndDo(result, ex);
                }
            }
        }

        /// <summary>
        /// If on playing, returns cache. Otherwise return update cache. 
        /// </summary>
        public  DocumentRegistry Get()
        {
            lock (this)
            try
            {
                // While playing, Updated is always false, so a cached registry is returned
                // unchanged. In the editor, the registry is reloaded when the file is newer than
                // the last read.
                if (Registry != null && !Updated)
                    return Registry;
                // The timestamp is recorded before loading. A write that lands during the load
                // therefore still counts as newer on the next check.
                lastWriteTime = LastWriteTime;
                return Registry = Load();
            }
            catch (Exception ex)
            {
                // Errors are logged and turned into null, so callers such as Items must expect a
                // null registry.
                Debug.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// Loading.
        /// </summary>
        DocumentRegistry Load(bool logErrorIfNotFound = true)
        {
            if (IsResourcesStyle)
                try
                {
                    var textAsset = Resources.Load<TextAsset>(Path);
                    if (textAsset == null)
                    {
                        if(logErrorIfNotFound)
                            Debug.LogError("Resource not found: " + Path);
                        // This also clears the cache, so a missing asset is not served from an
                        // earlier successful read.
                        return Registry = null;
                    }
                    using (var stream = new MemoryStream(textAsset.bytes))
                        return DocumentRegistryReader.Read(stream);
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                    return null;
                }
            // For non-Resources styles this returns the current cache unchanged. Data for those
            // styles comes only from the coroutine or from Save.
            return Registry;
        }

        /// <summary>
        /// Saves to settings path.
        /// </summary>
        /// <param name="registry"></param>
        void Save(DocumentRegistry registry)
        {
            lock (this)
                try
                {
                    // The cache is replaced even if writing the file fails below. A null registry
                    // deletes the file.
                    Registry = registry;
                    var dir = System.IO.Path.GetDirectoryName(Path);
                    if (!Directory.Exists(dir))
                        Directory.CreateDirectory(dir);
                    if (registry == null)
                        File.Delete(Path);
                    else
                    {
                        registry.Save(Path);
                        // Recording the new write time stops the next Get() from reloading the
                        // file that was just written.
                        lastWriteTime = LastWriteTime;
                    }
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
        }

        /// <summary>
        /// Path of registry.xml in the active asset folders.
        /// </summary>
        public string Path
        {
            // The evaluator runs once and its result is cached. A null result is not cached, so
            // the evaluator is called again on the next access.
            get { return path ?? (PathEvaluator != null ? (path = PathEvaluator()) : null); }
        }

        /// <summary>
        /// LastWriteTime cache.
        /// </summary>
        DateTime LastWriteTime
        {
            get
            {
                // While playing, MaxValue is returned. Updated is short-circuited before it uses
                // this, and Get() stores it, so cached data is never treated as stale.
                if (Application.isPlaying)
                    return DateTime.MaxValue;
                try
                {
                    return File.GetLastWriteTime(Path);
                }
                catch
                {
                    // Any error reading the file time yields MinValue, which is never newer than a
                    // recorded time, so no reload is triggered.
                    return DateTime.MinValue;
                }
            }
        }

        /// <summary>
        /// True if registry is old. This function always returns false on playing.
        /// </summary>
        public bool               Updated
        {
            get
            {
                if (Application.isPlaying)
                    return false;
                return lastWriteTime < LastWriteTime;
            }
        }

        /// <summary>
        /// If the registry is old, it's updated and returns true.
        /// </summary>
        public bool               Refresh()
        {
            if (Updated)
            {
                Get();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Registrars for paged assets.
        /// </summary>
        private static readonly Dictionary<string, DocumentRegistrar> registrars = new Dictionary<string, DocumentRegistrar>();

        /// <summary>
        /// Returns registrar for paged asset. This method caches registrar instance.
        /// Assets path is ".../dornetro$assets/folder".
        /// </summary>
        /// <param name="folder">Paged assets name.</param>
        /// <returns>Cached instance or new instance created.</returns>
        public static DocumentRegistrar DornetroPagedAssets(string folder)
        {
            lock (registrars)
            {
                // Keys are case-insensitive, so "Foo" and "foo" share one registrar. The path,
                // however, uses the folder as first given.
                var key = folder.ToLowerInvariant();
                DocumentRegistrar registrar;
                if(!registrars.TryGetValue(key, out registrar))
                {
                    registrar = new DocumentRegistrar { PathEvaluator = () => DornetroDocument.DornetroPagedAssetsPath + PagedAssetsHelper.Folder + "/" + folder + "/registry.xml" };
                    registrars[key] = registrar;
                }
                return registrar;
            }
        }

        /// <summary>
        /// Forces unload previous loaded paged assets.
        /// It is next time to use this instance that the registrar forces loading paged assets information.
        /// </summary>
        /// <param name="folder">Paged assets name.</param>
        /// <returns>False for not in cache.</returns>
        public static bool ForceUnloadDornetroPagedAssets(string folder)
        {
            lock (registrars)
            {
                var key = folder.ToLowerInvariant();
                // Removal only drops the cache entry. Callers holding the old instance keep its
                // loaded registry.
                return registrars.Remove(key);
            }
        }
        
        /// <summary>
        /// Forces unload all previous loaded paged assets.
        /// It is next time to use this instance that the registrar forces loading paged assets information.
        /// </summary>
        public static void ForceUnloadAllDornetroPagedAssets()
        {
            lock (registrars)
            {
                registrars.Clear();
            }
        }
        

        /// <summary>
        /// An editor instance for registrar.
        /// </summary>
        public sealed class RegistryEditor : IDisposable
        {
            private DocumentRegistrar Target;
            private bool save;

            /// <summary>
            /// Cached registry of string.
            /// </summary>
            public DocumentRegistry Registry;

            /// <summary>
            /// Constructor for sub string.
            /// </summary>
            /// <param name="target"></param>
            /// <param name="save"></param>
            public RegistryEditor(DocumentRegistrar target, bool save)
            {
                Target = target;
                this.save = save;
                // Loading does not log a missing file, and a missing or failed load starts from an
                // empty registry, so an edit can create the file.
                Registry = Target.Load(false) ?? new DocumentRegistry { Items = new List<DocumentLink>() };
            }

            /// <summary>
            /// End edit.
            /// </summary>
            public void Dispose()
            {
                // Save and EndEdit happen only here, so the editor must be disposed for the
                // registrar to accept another Edit.
                if(Target != null)
                    Target.EndEdit(Registry, save);
            }
        }
    }

    /// <summary>
    /// Dornetro asset configurations.
    /// </summary>
    public struct DornetroAssetSettings
    {
        public AssetStyle Style;
        public bool       PrefersSynchronousLoading;

        public void Save(string path)
        {
            try
            {
                Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
                XmlDocument doc = new XmlDocument();
                XmlElement self = doc.AppendChild("Settings");
                self.AppendAttribute("AssetStyle", Style.ToString());
                self.AppendAttribute("PrefersSynchronousLoading", PrefersSynchronousLoading);
                doc.Save(path);
            }
            catch (Exception ex)
            {
                Debug.LogWarning(ex);
            }
        }

        /// <summary>
        /// Loads setting from xml source.
        /// </summary>
        /// <param name="source">Xml source.</param>
        public static DornetroAssetSettings Load(byte[] source)
        {
            DornetroAssetSettings result = new DornetroAssetSettings();
            if (source != null)
                try
                {
                    XmlDocument doc = new XmlDocument();
                    using (var stream = new MemoryStream(source))
                        doc.Load(stream);
                    var self = doc["Settings"];
                    // A missing or unreadable attribute falls back to Resources style and
                    // asynchronous loading. On any error, the fields already read are kept and the
                    // rest stay at their defaults.
                    result.Style = self.Read("AssetStyle", AssetStyle.Resources);
                    result.PrefersSynchronousLoading = self.ReadBoolean("PrefersSynchronousLoading", false);
                }
                catch (Exception ex)
                {
                    Debug.LogWarning(ex);
                }
            return result;
        }
    }

    /// <summary>
    /// Helper for dornetro asset configurations.
    /// </summary>
    public static class DornetroAssetSettingsHelper
    {
        public static readonly string ResourceName = "Dornetro Asset Settings";

        static bool loaded;
        static DornetroAssetSettings settings;

        public static AssetStyle Style
        {
            get
            {
                LoadIfNotLoaded();
                return settings.Style;
            }
        }

        public static bool      PrefersSynchronousLoading
        {
            get
            {
                LoadIfNotLoaded();
                return settings.PrefersSynchronousLoading;
            }
        }

        public static void      Set(DornetroAssetSettings value)
        {
            // Set marks the settings as loaded, so a later first read of Style keeps the value set
            // here.
            loaded = true;
            settings = value;
        }

        public static DornetroAssetSettings Get()
        {
            return settings;
        }

        static void LoadIfNotLoaded()
        {
            if (!loaded)
            {
                // The flag is set before loading, so a failed or missing settings asset is tried
                // only once and the default settings stay in effect.
                loaded = true;
                try
                {
                    Resources.Load<TextAsset>(ResourceName)._(i => { settings = DornetroAssetSettings.Load(i.bytes); });
                }
                catch (Exception ex)
                {
                    Debug.LogException(ex);
                }
            }
        }
    }
}
