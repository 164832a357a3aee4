/*
 * Wraps a GUID as a Unity-serializable value by keeping its text form in a hidden string field.
 * The string constructor and TryParse normalize their input by parsing it as a Guid. Equality,
 * hashing, ordering and the Guid conversions all reparse the stored string through Id, so two ids
 * compare by GUID value, not by text.
 */
using System;
using UnityEngine;

namespace Cyvanix.Dornetro
{
	[Serializable]
	public struct DornetroId : IComparable<DornetroId>, IEquatable<DornetroId>
	{
		[SerializeField]
		[HideInInspector]
		private string id;

		public DornetroId(Guid id)
		{
			this.id = id.ToString();
		}
		public DornetroId(string id)
		{
			this.id = new Guid(id).ToString();
		}

		public Guid Id
		{
			get
			{
				// A default-constructed struct holds a null string, so this parse throws and Id
				// reports Guid.Empty; such an id equals any id made from Guid.Empty.
				try
				{
					return new Guid(this.id);
				}
				catch (Exception)
				{
					return Guid.Empty;
				}
			}
			set
			{
				this.id = value.ToString();
			}
		}

		public static DornetroId? TryParse(string id)
		{
			try
			{
				return new DornetroId(new Guid(id));
			}
			catch (Exception)
			{
				return null;
			}
		}

		public int CompareTo(DornetroId other)
		{
			return this.Id.CompareTo(other.Id);
		}
		public override bool Equals(object other)
		{
			if (!(other is DornetroId))
			{
				return false;
			}
			var otherItemId = (DornetroId)other;
			return this.Id == otherItemId.Id;
		}
		public override int GetHashCode()
		{
			return this.Id.GetHashCode();
		}
		public bool Equals(DornetroId other)
		{
			return this.Id.Equals(other.Id);
		}
		public override string ToString()
		{
			return this.id;
		}

		public static implicit operator DornetroId(Guid id)
		{
			return new DornetroId() { Id = id };
		}
		public static implicit operator Guid(DornetroId id)
		{
			return id.Id;
		}

		public static bool operator ==(DornetroId a, DornetroId b)
		{
			return a.Id == b.Id;
		}
		public static bool operator !=(DornetroId a, DornetroId b)
		{
			return a.Id != b.Id;
		}
	}
}
