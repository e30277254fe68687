// Stand-in for the Spine runtime (Spine, Spine.Unity): a skeleton of named slots, each showing
// an attachment that carries the texture it is drawn from. Nothing is animated or drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Attachment
    {
        public Attachment(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>What the attachment is drawn from: here, its texture.</summary>
        public object RendererObject { get; set; }
    }

    public class RegionAttachment : Attachment
    {
        public RegionAttachment(string name) : base(name)
        {
        }
    }

    public class MeshAttachment : Attachment
    {
        public MeshAttachment(string name) : base(name)
        {
        }
    }

    public class Slot
    {
        public Slot(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public Attachment Attachment { get; set; }
    }

    public class Skeleton
    {
        public List<Slot> Slots { get; } = new List<Slot>();

        public Slot FindSlot(string slotName)
        {
            return Slots.Find(s => s.Name == slotName);
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public Skeleton skeleton = new Skeleton();
    }
}
