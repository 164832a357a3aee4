/*
 * Groups a named avatar with its id, gender, last update time and list of aspects; nothing here
 * fills or checks them.
 */
using System;
using System.Collections.Generic;

namespace Cyvanix.Dornetro
{
    public class Avatar
    {        
        public string Name { get; set; }
        public Guid Id { get; set; }
        public Gender Gender { get; set; }
        public DateTime LastUpdated { get; set; }
        public List<AvatarAspect> Aspects { get; set; }        
    }
}
