/*
 * Keeps an avatar's aspect, a gender plus a list of item links, and feeds it to the
 * DornetroDocument on the same object. Item IDs are serialized as strings in AspectItems and
 * turned back into links by Load once the registrar finishes loading. Every change goes through
 * the parameterless Apply, which first mirrors the aspect back into AspectItems through Save and
 * then passes it to the document. A stack of folder links supports browsing: its top is the
 * current folder, which CompatibleItems uses with Gender to filter registrar items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace Cyvanix.Dornetro
{
    [ExecuteInEditMode]
    [AddComponentMenu("Dornetro/DornetroAvatarAspect")]
    [RequireComponent(typeof(DornetroDocument))]
    public class DornetroAvatarAspect : MonoBehaviour, DornetroDocumentDependency
    {
        [NonSerialized]
        public AvatarAspect Aspect;

        [HideInInspector]
        public Gender Gender;

        [HideInInspector]
        public List<string> AspectItems;

        public bool LoadOnAwake = true;
        public bool SimpleSingleApplying = false;

        public readonly DocumentRegistrar Registrar = DocumentRegistrar.DornetroPagedAssets("aspect");
        /// <summary>
        /// The top of the stack is the current folder; ResetFolders variants clear it and push a
        /// single starting entry.
        /// </summary>
        public readonly Stack<DocumentLink> Folders = new Stack<DocumentLink>();
        public DornetroLockUnlockItems LockUnlockItems = null;

        public DornetroDocument DornetroDocument { get; protected set; }

        public IEnumerable<DocumentLink> InvalidLinksForRegistry
        {
            get
            {
                // A missing aspect or model list reports nothing as invalid.
                if (Aspect == null || Aspect.Models == null) return Enumerable.Empty<DocumentLink>();
                // Without usable registrar items, every model link is reported, null entries
                // included.
                if (!Registrar.Available || Registrar.Items == null) return Aspect.Models ?? Enumerable.Empty<DocumentLink>();
                
                // ToDictionary throws if two registered items share an Id.
                var registered = Registrar.Items.Where(i => i != null).ToDictionary(i => i.Id);
                return Aspect.Models.Where(i => i != null && !registered.ContainsKey(i.Id));
            }
        }

        public void LoadRegistry()
        {
            Registrar.Refresh();
            ResetFolders();
        }

        public void Awake()
        {
            DornetroDocument = GetComponent<DornetroDocument>();

            // With LoadOnAwake off, only the registry and folders are prepared, and the stored
            // AspectItems are not applied.
            if (LoadOnAwake) Load();
            else LoadRegistry();
        }

        public void Load()
        {
            LoadRegistry();
            // On success the stored strings become links. new Guid throws on a malformed string,
            // and Find yields null for an unregistered Id, so Models may hold nulls that Save
            // later drops. A null AspectItems leaves Models null, and Apply then skips the
            // document.
            Registrar.Awake(this, (ex) =>
            {
                if (ex == null)
                {
                    Aspect = new AvatarAspect
                    {
                        Gender = Gender,
                        Models = AspectItems?.Select(i => new Guid(i)).Select(i => Registrar.Items.Find(j => j.Id == i)).ToList()
                    };

                    Apply();
                }
                else
                {
                    Debug.LogException(ex);
                }
            }, false);
        }

        private void Save()
        {
            // A null Aspect leaves AspectItems unchanged.
            if (Aspect != null)
            {
                if (Aspect.Models == null) AspectItems = new List<string>(0);
                else AspectItems = Aspect.Models.Where(i => i != null).Select(i => i.Id.ToString()).ToList();
            }
        }

        public void Apply(AvatarAspect aspect)
        {
            Aspect = aspect;
            Gender = aspect.Gender;
            Apply();
        }

        public void Apply()
        {
            // Save runs first, so the serialized IDs follow Aspect even when no document or model
            // list is present.
            Save();
            var document = DornetroDocument;
            if (document != null && Aspect != null && Aspect.Models != null)
            {
                document.LoadAspect(Aspect);
            }
        }

        // 全てのアイテム
        public IEnumerable<DocumentLink> AllCompatibleItems
        {
            get
            {
                // Ignores the current folder and filters by Gender only.
                return Registrar.Available ? Searcher.Matches(Registrar.Items, Gender, null, null, true) : Enumerable.Empty<DocumentLink>();
            }
        }

        /// <summary>
        /// These queries locate the base and home folder links, excluding anything tagged obsolete.
        /// </summary>
        static readonly FolderQuery aspectBaseFolderQuery = new FolderQuery { Enabled = true, Keywords = "aspect,base folder", ExcludingKeywords = "obsolete" };
        static readonly FolderQuery aspectHomeFolderQuery = new FolderQuery { Enabled = true, Keywords = "aspect,folder,home", ExcludingKeywords = "obsolete" };

        public void ResetFoldersAsAllItems()
        {
            Folders.Clear();
            GoFolder(new DocumentLink { Name = "All aspect items", Folder = new FolderQuery { Enabled = true, Keywords = "aspect", ExcludingKeywords = "obsolete" } });
        }

        public void ResetFolders()
        {
            Folders.Clear();
            // If no home folder matches, null is pushed, so CurrentFolder is null and
            // CompatibleItems is empty while Count is still 1.
            GoFolder(AspectHomeFolder);
        }

        public void ResetFoldersAsRoot()
        {
            Folders.Clear();
            GoFolder(AspectBaseFolder);
        }

        public void GoFolder(DocumentLink folder)
        {
            Folders.Push(folder);
        }

        public bool CanBackFolder
        {
            // At least one entry stays on the stack. BackFolder itself does not check this, and
            // Stack.Pop throws on an empty stack.
            get { return Folders.Count > 1; }
        }

        public void BackFolder()
        {
            Folders.Pop();
        }

        public DocumentLink CurrentFolder
        {
            get { return Folders.Count > 0 ? Folders.Peek() : null; }
        }

        public IEnumerable<DocumentLink> CompatibleItems
        {
            get
            {
                // Unlike AllCompatibleItems, this narrows matches to the current folder's query.
                return Registrar.Available && CurrentFolder != null ? Searcher.Matches(Registrar.Items, Gender, CurrentFolder.Folder, true) : Enumerable.Empty<DocumentLink>();
            }
        }

        public DocumentLink AspectBaseFolder
        {
            get { return Registrar.Available ? Searcher.DefaultOrFirstOrNull(Searcher.Matches(Registrar.Items, Gender, aspectBaseFolderQuery, true)) : null; }
        }

        public DocumentLink AspectHomeFolder
        {
            get { return Registrar.Available ? Searcher.DefaultOrFirstOrNull(Searcher.Matches(Registrar.Items, Gender, aspectHomeFolderQuery, true)) : null; }
        }

        public void ResetToDefault(Gender gender)
        {
            if (Aspect == null) Aspect = new AvatarAspect();
            // Gender is updated on both the component and the aspect so later folder searches use
            // the new value.
            Aspect.Gender = Gender = gender;
            Aspect.Models = AspectHelper.GetDefaultAspect(Registrar.Get(), gender);
            Apply();
        }

        public void Apply(DocumentLink link)
        {
            // An enabled folder link is navigated into rather than added to the aspect.
            if (link.Folder != null && link.Folder.Enabled)
            {
                GoFolder(link);
            }
            else
            {
                if (Aspect == null) Aspect = new AvatarAspect { Gender = Gender, Models = new List<DocumentLink>() };
                // With SimpleSingleApplying on, the whole model list is replaced by this one link.
                // Otherwise AspectHelper.Change merges the link into the existing models.
                if (!SimpleSingleApplying)
                {
                    Aspect.Models = AspectHelper.Change(Registrar.Get(), Aspect.Gender, Aspect.Models, link);
                }
                else
                {
                    Aspect.Models = new List<DocumentLink> { link };
                }
                Apply();
            }
        }

        public void ApplyAspectAtRandom(System.Random random)
        {
            // Aspect must already exist here. The IDs of currently locked items are passed through
            // LockUnlockItems, with null as the second argument to @_.
            Aspect.Models = RandomAspectHelper.CreateAspectAtRandomBasedOnDefault(Registrar.Get(), random, Aspect.Gender, LockUnlockItems.@_(i => i.CurrentLockedItems.Select(j => j.Id), null), 0.25f, 0.25f);
            Apply();
        }

        public IEnumerable<Guid> DependedDornetroDocuments
        {
            get
            {
                // Null links and Guid.Empty IDs are left out of the reported dependencies.
                return Aspect != null && Aspect.Models != null ? Aspect.Models.Where(i => i != null).Select(i => i.Id).Where(i => i != Guid.Empty) : Enumerable.Empty<Guid>();
            }
        }
    }
}
