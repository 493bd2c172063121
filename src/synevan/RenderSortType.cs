/*
 * Render sorting modes numbered from one; the default zero names no member.
 */
using UnityEngine;
using UnityEngine.Rendering;
using DragonBones;

namespace SYNEVAN
{
    public enum RenderSortType
    {
        Normal = 1,
        DragonBones = 2,
        RenderQueue = 3,
    }
}
