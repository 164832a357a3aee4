/*
 * Serializable media item backed by a Unity AudioClip and inspector-set fields; most properties
 * read those fields directly, and Duration is 0 without a clip. Folder items list their children
 * by asking the owning player, which must be an EmbeddedAudioPlayerSubItems, for its sub-items and
 * keeping those whose keywords match IncludingKeywords through Searcher.Contains.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cyvanix.Dornetro {
	[Serializable]
	public class EmbeddedAudioItem : IMediaItem {
		public AudioClip clip;

		public Sprite thumbnail;

		public string title;
		public string artist;
		public string description;

		public bool isFolder;
		public string[] keywords = null;
		public string[] IncludingKeywords = null;

		public string uri = null;
		public string data = null;

		public DanceSetting danceSetting;

		public IMediaAwaiter<Sprite> GetThumbnail() {
			return new ThumbnailAwaiterImmediate(thumbnail != null ? thumbnail : null);
		}

		public bool IsFolder { get { return isFolder; } }

		public IMediaAwaiter<IEnumerable<IMediaItem>> GetItems() {
			// Cast runs before Where, so any sub-item that is not an EmbeddedAudioItem throws on
			// enumeration; items with null keywords are dropped.
			return ((EmbeddedAudioPlayerSubItems)Player).GetSubItems(x =>
				x.Cast<EmbeddedAudioItem>().Where(i => i.keywords != null && Searcher.Contains(i.keywords, IncludingKeywords)).Cast<IMediaItem>());
		}

		public float Duration { get { return clip == null ? 0 : clip.length; } }
		public string Title { get { return title; } }
		public string Artist { get { return artist; } }
		public string Description { get { return description; } }
		public string Uri { get { return uri; } }
		public string MoviePageUri { get { return null; } }
		public object Clip { get { return clip; } }
		public IMediaPlayer Player { get; set; }

		public string PlayerName {
			get {  return Player == null ? null : Player.Name; }
		}

		public bool CanPlayDirect {
			get { return true; }
		}

		public bool CanAddToFavorite {
			// Folders can't be added as favorites, but any item can be removed.
			get { return !IsFolder; }
		}

		public bool CanRemoveFromFavorite {
			get { return true; }
		}

		public DanceSetting CurrentDanceSetting {
			get { return danceSetting; }
			set { danceSetting = value; }
		}

		public bool Movable { get; set; }
	}
}
