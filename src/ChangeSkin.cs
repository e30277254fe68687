/*
 * Walks every slot of the SkeletonAnimation on the same object and sets the texture as the
 * renderer object of each current attachment whose type and name match. The region and mesh
 * methods differ only in the attachment type they pick.
 */
using Spine;
using Spine.Unity;
using UnityEngine;

/// <summary>
/// Puts textures on the named attachments of the object's Spine skeleton.
/// </summary>
public class ChangeSkin : MonoBehaviour
{
    public void ChangeRegionSkin(string attachmentName, Texture2D texture)
    {
        Change<RegionAttachment>(attachmentName, texture);
    }

    public void ChangeMeshSkin(string attachmentName, Texture2D texture)
    {
        Change<MeshAttachment>(attachmentName, texture);
    }

    void Change<T>(string attachmentName, Texture2D texture) where T : Attachment
    {
        foreach (Slot slot in GetComponent<SkeletonAnimation>().skeleton.Slots)
        {
            // Only the attachment a slot currently holds is checked, and every matching slot gets
            // the texture.
            if (slot.Attachment is T && slot.Attachment.Name == attachmentName)
                slot.Attachment.RendererObject = texture;
        }
    }
}
