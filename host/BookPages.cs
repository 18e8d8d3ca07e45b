// Part of the host's book scene ("FlippyBook"): the contents of the shop and profile pages and the pop-ups they
// open, as the scene file held them.
using UnityEngine;

internal static class BookPages
{
    /// <summary>Places the page elements of a spread's section on it.</summary>
    internal static void Fill(PageSpreadSetup spread)
    {
    }

    /// <summary>The pop-ups of the shop pages, beside the book.</summary>
    internal static void Build(GameObject book)
    {
    }
}
