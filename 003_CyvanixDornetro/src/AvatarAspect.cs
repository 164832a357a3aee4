/*
 * Describes one avatar aspect: name, id, gender, a semantic string, model links and settings;
 * marked serializable, with a short text form for display.
 */
using System;
using System.Collections.Generic;

namespace Cyvanix.Dornetro
{
    [Serializable]
    public class AvatarAspect
    {
        public string Name { get; set; }
        public Guid Id { get; set; }
        public Gender Gender { get; set; }
        public string Semantic { get; set; }
        public List<DocumentLink> Models { get; set; }
        public List<AvatarSetting> Settings { get; set; }

        public override string ToString()
        {
            // For Name "Hair" and Semantic "style" this yields "Hair / style"; a null part formats
            // as an empty string.
            return string.Format("{0} / {1}", Name, Semantic);
        }
    }
}
