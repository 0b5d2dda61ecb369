using System;

using Utils;
using TormeraLogger;
using TormeraItems;

internal delegate void OnTrackDoneDelegate(IntPtr p);
