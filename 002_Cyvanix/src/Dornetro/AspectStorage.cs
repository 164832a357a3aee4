/*
 * Keeps an avatar's look in PlayerPrefs under Key as an XML document written by DocumentWriter and
 * read by DocumentReader. Start looks up the avatar and favorites components and can load at once,
 * and OnDestroy can save. Load runs its work in a callback handed to the registrar: it logs and
 * stops on an exception, reads saved XML when there is any, and otherwise can roll a random look
 * and save it. The saved list puts the current aspect first and the favorites after it, and
 * LoadFromXml splits the list the same way.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Cyvanix.Dornetro;
using System.Text;

namespace Cyvanix.Dornetro
{
    [RequireComponent(typeof(DornetroAvatarAspect))]
    [AddComponentMenu("Dornetro/AspectStorage")]
    public class AspectStorage : MonoBehaviour
    {
        private DornetroAvatarAspect AvatarAspect;
        private AspectFavorites AspectFavorites;

        public string Key = "Dornetro Avatar";
        public bool LoadOnStart = true;
        public bool SaveOnDestroy = true;
        public bool RandomIfEmpty = true;

        void Start()
        {
            // Both lookups must happen before Load, since Load and Save use these fields.
            AvatarAspect = GetComponent<DornetroAvatarAspect>();
            AspectFavorites = GetComponent<AspectFavorites>();
            if (LoadOnStart)
                Load();
        }

        void OnDestroy()
        {
            if (SaveOnDestroy)
                Save();
        }

        public void Clear()
        {
            PlayerPrefs.DeleteKey(Key);
            PlayerPrefs.Save();
        }

        public void Load()
        {
            AvatarAspect.Registrar.Awake(this, delegate (Exception ex)
            {
                if (ex != null)
                {
                    Debug.LogException(ex);
                    return;
                }

                // GetString returns an empty string for a missing key, so a first run takes the
                // random branch.
                var savedXml = PlayerPrefs.GetString(Key);
                if (!String.IsNullOrEmpty(savedXml))
                    LoadFromXml(savedXml);
                else
                if (RandomIfEmpty)
                {
                    var random = new System.Random();
                    // An aspect is created here when none exists so the gender below has something
                    // to be stored on.
                    if (AvatarAspect.Aspect == null)
                        AvatarAspect.Aspect = new AvatarAspect { Models = new List<DocumentLink>(0) };
                    // Next(2) yields 0 or 1, and 0 picks Female; the component and its aspect get
                    // the same gender.
                    AvatarAspect.Gender =
                    AvatarAspect.Aspect.Gender = (random.Next(2) == 0) ? Gender.Female : Gender.Male;
                    AvatarAspect.ApplyAspectAtRandom(random);
                    // Saving right away means the next Load reads this look instead of rolling a
                    // new one.
                    Save();
                }
            }, false);
        }

        public void LoadFromXml(string xmlSource)
        {
            // A null source is read as empty text.
            using (var src = new MemoryStream(Encoding.UTF8.GetBytes(xmlSource ?? string.Empty)))
            {
                var document = new DocumentReader().Read(src);
                document._(delegate (Document d)
                {
                    d.Avatars.FirstOrDefault()._(
                      delegate (Avatar avatar)
                    {
                        avatar.Aspects.FirstOrDefault()._(
                          delegate (AvatarAspect aspect)
                        {
                            AvatarAspect.Apply(aspect);
                        });
                        AspectFavorites._(
                          delegate (AspectFavorites f)
                        {
                            // Every aspect after the first goes to the favorites.
                            f.Copy(avatar.Aspects.Skip(1));
                        });
                    });
                });
            }
        }

        public void Save()
        {
            // Save can run from OnDestroy before Start has set this field.
            if (AvatarAspect == null)
                return;
            var document = Document.CreateEmpty();
            document.Avatars = new List<Avatar> {
              				new Avatar { 
                			// The current aspect comes first, then the favorites.
                			Aspects = Enumerable.Repeat(AvatarAspect.Aspect , 1) .Concat ( AspectFavorites._( f=>f.Aspects, Enumerable.Empty<AvatarAspect>() ) ) .ToList ()
              			}
              		};
            using (var ms = new MemoryStream())
            {
                new DocumentWriter().Write(ms, document);
                ms.Flush();
                // GetBuffer can return more bytes than were written, so only ms.Length bytes are
                // decoded.
                PlayerPrefs.SetString(Key, UTF8Encoding.UTF8.GetString(ms.GetBuffer(), 0, (int)ms.Length));
                PlayerPrefs.Save();
            }
        }
    }
}
