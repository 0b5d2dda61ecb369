/*
 * Declares a delegate type that takes one raw native pointer and returns nothing.
 */
using System;

using TormeraItems;

internal delegate void OnTrackDoneDelegate(IntPtr p);
