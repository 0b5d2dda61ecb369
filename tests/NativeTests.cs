using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using AutoRip;
using Xunit;

public unsafe class NativeTests
{
    /// <summary>
    /// This subclass of RippingWrapper exists only to call the base's
    /// ManagedEndEvent_to_UnmanagedEndEvent. Its private constructor is never used.
    /// </summary>
    unsafe class EventConverter : RippingWrapper
    {
        EventConverter() : base(null, null, null, null) { }

        public static void Convert(ManagedTrackEndBase_Event e, BroadcastTrackEndEvent* o) { ManagedEndEvent_to_UnmanagedEndEvent(e, o); }
    }

    /// <summary>
    /// The size lets callers allocate larger derived events that share this base layout. Only
    /// StreamId, Tags.Title, the position's sequence, Bytes = 10 and Frame = 3 are filled.
    /// </summary>
    static BroadcastTrackEvent_Base* NewEvent(uint size)
    {
        var e = (BroadcastTrackEvent_Base*)Native.Block(size);
        Module1.CString_Assign(&e->StreamId, Native.Str("s1"));
        Module1.CString_Assign(&e->Tags.Title, Native.Str("Title"));
        Module1.CString_Assign(&e->Position.CharacteristicSequence, Native.Str("seq"));
        e->Position.Bytes = 10;
        e->Position.Frame = 3;
        return e;
    }

    static void AssertEventCopied(BroadcastTrackEvent_Base* copy)
    {
        Assert.Equal(("s1", "Title", "seq", 10L, 3), (Native.Text(&copy->StreamId), Native.Text(&copy->Tags.Title),
            Native.Text(&copy->Position.CharacteristicSequence), copy->Position.Bytes, copy->Position.Frame));
    }

    /// <summary>
    /// The returned thread pointer lies 72 bytes into a 1024-byte block. The thread id is stored at
    /// block + 48, which is 24 bytes before that pointer, and that is where the posting code finds
    /// it.
    /// </summary>
    static byte* NewThread(uint threadId)
    {
        byte* thread = Native.Block(1024u) + 72;
        *(uint*)(thread - 72 + 48) = threadId;
        return thread;
    }

    [Fact]
    public void HistoryItemTakesTheRippedFileProperties()
    {
        // The first six CStrings of the 208-byte properties sit at offsets 0, 4, …, 20, in the
        // order of texts.
        var props = (AutoRipFileProperties*)Native.Block(208u);
        string[] texts = { "s1", "Artist", "Title", "/music/a.mp3", "song", "occ" };
        for (int i = 0; i < texts.Length; i++)
            Module1.CString_Assign((ATL.CString*)((byte*)props + 4 * i), Native.Str(texts[i]));
        props->actualStartTime = 1000;
        props->fileLen = 5000;
        int live = NativeHeap.Live;

        var item = new HistoryItemWithAutoRipFileProperties(props, true, true);
        Assert.Equal(texts, new[] { item.StreamUID, item.Artist, item.Title, item.FilePath, item.SongUID, item.TrackOccurrenceUID });
        Assert.Equal((1000L, 5000L, true, true, true), (item.StartTime, item.Length, item.PlayOnly, item.IstrackFromContinuousRipping, item.HasRealignment));
        Assert.True(item.extractAutoRipFileProperties() == props);

        // Merging PPQ data with hasRealignment = false clears the realignment on both the item and
        // the native props. It also marks the item savable and keeps the data object.
        var data = new TormeraItems.RippedFileData { hasRealignment = false };
        item.UpdateAutoRipFileDataFromPPQ(data);
        Assert.Equal((false, true, false, false), (data.isHiddenItemForPPQ, item.IsSavable, item.HasRealignment, props->hasRealignment));
        Assert.Same(data, item.GetRippedFileData());

        // The second Dispose must free nothing more. Together the two calls release seven native
        // blocks.
        item.Dispose();
        item.Dispose();
        Assert.Equal(live - 7, NativeHeap.Live);
    }

    [Fact]
    public void TrackEndConversionCopiesTheEventAndMapsItsStatus()
    {
        var e = new ManagedTrackEndBase_Event { streamId = "s1", songId = "song", quality = "good", artist = "A", title = "T", silenceDetection = true, status = "fine" };
        e.position = new Broadcast_TrackPosition { characteristicSequence = "seq", sequenceOffset = 1, bytecount = 2, bytecountLocal = 3, time = 4, pollutedPart = 5, pollutedPartMs = 6 };
        var o = (BroadcastTrackEndEvent*)Native.Block(96u);
        // The status is preset to 7 so each mapping can be seen. "fine" writes 0, "ThrowAway"
        // writes 1, and any other text leaves the earlier 7 untouched.
        o->status = 7;
        EventConverter.Convert(e, o);
        Assert.Equal((short)0, o->status);
        Assert.Equal(("s1", "song", "good", "A", "T", true, false), (Native.Text(&o->Base.StreamId), Native.Text(&o->Base.SongId),
            Native.Text(&o->Base.Quality), Native.Text(&o->Base.Tags.Artist), Native.Text(&o->Base.Tags.Title), o->silenceDetection, o->fingerprintCutting));
        // Converting the native position back must give the same seven values that went in.
        var back = Module1.ToManagedTrackPosition(&o->Base.Position);
        Assert.Equal(("seq", 1L, 2L, 3L, 4L, 5, 6), (back.characteristicSequence, back.sequenceOffset, back.bytecount, back.bytecountLocal, back.time, back.pollutedPart, back.pollutedPartMs));

        e.status = "ThrowAway";
        EventConverter.Convert(e, o);
        Assert.Equal((short)1, o->status);
        o->status = 7;
        e.status = "Other";
        EventConverter.Convert(e, o);
        Assert.Equal((short)7, o->status);
    }

    [Fact]
    public void TrackEndsArePostedAsCopiesToTheRippingThread()
    {
        // The 104-byte fingerprint event carries extra ints at +80 and +100, and the posted copy
        // must keep both.
        var fingerprint = NewEvent(104u);
        *(int*)((byte*)fingerprint + 80) = 1;
        *(int*)((byte*)fingerprint + 100) = 5;
        byte* thread = NewThread(77u);
        // The call returns 0 and posts to thread 77. The message's lParam is a newly allocated
        // copy, not the caller's event.
        Assert.Equal(0, Module1.RippingThread_PostTrackEndFingerprint((CRippingThread*)thread, (BroadcastTrackEnd_Fingerprint_Event*)fingerprint));
        tagMSG msg = Win32.Posted.Last();
        var copy = (BroadcastTrackEvent_Base*)msg.lParam;
        Assert.Equal((77u, Module1.TrackEndFingerprintMessage, 1, 5), (msg.threadId, msg.message, *(int*)((byte*)copy + 80), *(int*)((byte*)copy + 100)));
        Assert.True(copy != fingerprint);
        AssertEventCopied(copy);

        var end = (BroadcastTrackEndEvent*)NewEvent(96u);
        end->VolumeChange = 1.5f;
        end->AverageRMSLevel = -3f;
        Module1.RippingThread_OnTrackEnd((CRippingThread*)thread, end);
        msg = Win32.Posted.Last();
        var endCopy = (BroadcastTrackEndEvent*)msg.lParam;
        // Reading the thread pointer as a CRipperBase shows that OnTrackEnd counted one ended
        // track and cleared the in-track flag.
        Assert.Equal((Module1.TrackEndMessage, 1.5f, -3f, 1, (sbyte)0), (msg.message, endCopy->VolumeChange, endCopy->AverageRMSLevel, ((CRipperBase*)thread)->m_nTracksEnded, ((CRipperBase*)thread)->m_bInTrack));
        AssertEventCopied(&endCopy->Base);

        // The local event holds the event pointer at 0 and a long at +8. Destroying it frees four
        // blocks and zeroes that long.
        var local = Native.Block(16u);
        *(int*)local = (int)endCopy;
        *(long*)(local + 8) = 9;
        int live = NativeHeap.Live;
        Module1.LocalTrackEndEvent_Destroy((Local_BroadcastTrackEndEvent*)local);
        Assert.Equal((live - 4, 0L), (NativeHeap.Live, *(long*)(local + 8)));
    }

    [Fact]
    public void BeginEventCopyTakesEveryField()
    {
        // The begin-fingerprint layout after the base is a CString at +80, a byte at +84, ints at
        // +88, +96 and +100, and a CString at +104.
        var source = NewEvent(108u);
        Module1.CString_Assign((ATL.CString*)((byte*)source + 80), Native.Str("cut"));
        *((byte*)source + 84) = 1;
        *(int*)((byte*)source + 88) = 2;
        *(int*)((byte*)source + 96) = 3;
        *(int*)((byte*)source + 100) = 4;
        Module1.CString_Assign((ATL.CString*)((byte*)source + 104), Native.Str("fp"));
        var target = (BroadcastTrackEvent_Base*)Native.Block(108u);
        Assert.True(Module1.CopyTrackBeginFingerprintEvent((BroadcastTrackBegin_Fingerprint_Event*)target, (BroadcastTrackBegin_Fingerprint_Event*)source) == target);
        AssertEventCopied(target);
        byte* t = (byte*)target;
        Assert.Equal(("cut", (byte)1, 2, 3, 4, "fp"), (Native.Text(t + 80), t[84], *(int*)(t + 88), *(int*)(t + 96), *(int*)(t + 100), Native.Text(t + 104)));
    }

    [Fact]
    public void ArchiveStoresAndLoadsElements()
    {
        var ar = (CArchive*)Native.Block(64u);
        int* values = (int*)Native.Block(12u);
        values[0] = 1; values[1] = 2; values[2] = 3;
        byte* tracks = Native.Block(256u);
        for (int i = 0; i < 256; i++)
            tracks[i] = (byte)i;
        // Pointer elements take four bytes each, and a CCutTrack takes 128. So storing gives 3×4 +
        // 3×4 + 2×128 + 3×4 = 24 + 256 + 12 bytes.
        Module1.SerializeElements(ar, (Local_BroadcastTrackEndEvent**)values, 3);
        Module1.SerializeElements(ar, (Local_BroadcastTrackBeginEvent**)values, 3);
        Module1.SerializeElements(ar, (CCutTrack*)tracks, 2);
        Module1.SerializeElements(ar, (BroadcastTrackBegin_Fingerprint_Event**)values, 3);
        Assert.Equal(24u + 256u + 12u, ar->m_nSize);

        // Mode 1 switches the archive to loading, and resetting m_nPos reads from the first stored
        // byte. The loads must come back in the same order and with the same counts as the stores.
        ar->m_nMode = 1;
        ar->m_nPos = 0;
        int* ends = (int*)Native.Block(12u), begins = (int*)Native.Block(12u), fingerprints = (int*)Native.Block(12u);
        byte* loaded = Native.Block(256u);
        Module1.SerializeElements(ar, (Local_BroadcastTrackEndEvent**)ends, 3);
        Module1.SerializeElements(ar, (Local_BroadcastTrackBeginEvent**)begins, 3);
        Module1.SerializeElements(ar, (CCutTrack*)loaded, 2);
        Module1.SerializeElements(ar, (BroadcastTrackBegin_Fingerprint_Event**)fingerprints, 3);
        Assert.Equal(new[] { 1, 2, 3, 1, 2, 3, 1, 2, 3 }, new[] { ends[0], ends[1], ends[2], begins[0], begins[1], begins[2], fingerprints[0], fingerprints[1], fingerprints[2] });
        Assert.Equal(Enumerable.Range(0, 256).Select(i => (byte)i), Enumerable.Range(0, 256).Select(i => loaded[i]));
    }

    [Fact]
    public void ArchiveRejectsShortReadsAndNullElements()
    {
        var ar = (CArchive*)Native.Block(64u);
        int* values = (int*)Native.Block(8u);
        // One four-byte element is stored. A null array is then rejected with ArgumentException
        // for both element kinds.
        Module1.SerializeElements(ar, (Local_BroadcastTrackEndEvent**)values, 1);
        Assert.Throws<ArgumentException>(() => Module1.SerializeElements(ar, (Local_BroadcastTrackEndEvent**)null, 1));
        Assert.Throws<ArgumentException>(() => Module1.SerializeElements(ar, (CCutTrack*)null, 1));
        ar->m_nMode = 1;
        ar->m_nPos = 0;
        // Loading two elements needs eight bytes but only four are stored, so the read fails with
        // an IOException that carries HResult 3.
        var e = Assert.Throws<IOException>(() => Module1.SerializeElements(ar, (Local_BroadcastTrackBeginEvent**)values, 2));
        Assert.Equal(3, e.HResult);
        ar->m_nPos = 0;
        Assert.Throws<IOException>(() => Module1.SerializeElements(ar, (BroadcastTrackBegin_Fingerprint_Event**)values, 2));
    }

    /// <summary>
    /// This reads a NUL-terminated byte string, without the terminator.
    /// </summary>
    static byte[] Bytes(sbyte* p)
    {
        int n = 0;
        while (p[n] != 0)
            n++;
        return Enumerable.Range(0, n).Select(i => (byte)p[i]).ToArray();
    }

    [Fact]
    public void TextConversionsConvertByCodePage()
    {
        // The 30 leading 'x' characters make the result longer than "Hi". Both results are read
        // through the pointer at offset 0, and "Hi" can also be read in the inline buffer at +4,
        // so a short result is stored there.
        string text = new string('x', 30) + "Grüße aus Köln";
        var w2a = (ATL.CW2A*)Native.Block(132u);
        fixed (char* p = text)
        {
            Module1.W2AConversion_Init(w2a, p, 65001u);
            Assert.Equal(Encoding.UTF8.GetBytes(text), Bytes(*(sbyte**)w2a));
            Module1.W2AConversion_Release(w2a);
            // Code page 0 converts through the stub's ISO-8859-1 encoding, so each umlaut becomes
            // one byte.
            Module1.W2AConversion_Init(w2a, p, 0u);
            Assert.Equal(Encoding.GetEncoding(28591).GetBytes(text), Bytes(*(sbyte**)w2a));
        }
        fixed (char* p = "Hi")
        {
            Module1.W2AConversion_Init(w2a, p, 65001u);
            Assert.Equal(new byte[] { (byte)'H', (byte)'i' }, Bytes((sbyte*)w2a + 4));
        }
        // A null source must leave the result pointer null.
        Module1.W2AConversion_Init(w2a, null, 65001u);
        Assert.True(*(sbyte**)w2a == null);

        // The 260-byte CA2W holds a pointer at 0 and character storage from +4. The 201-character
        // text is read through the pointer, and the short "Köln" is read at +4.
        var a2w = (ATL.CA2W*)Native.Block(260u);
        string longText = new string('y', 200) + "ß";
        byte[] latin = Encoding.GetEncoding(28591).GetBytes(longText + "\0");
        fixed (byte* p = latin)
        {
            Module1.A2WConversion_Init(a2w, (sbyte*)p, 0u);
            Assert.Equal(longText, new string(*(char**)a2w));
        }
        fixed (byte* p = Encoding.UTF8.GetBytes("Köln\0"))
        {
            Module1.A2WConversion_Init(a2w, (sbyte*)p, 65001u);
            Assert.Equal("Köln", new string((char*)((byte*)a2w + 4)));
        }
    }

    [Fact]
    public void XmlValuesGrowTheirBufferWhenTooSmall()
    {
        sbyte* xml;
        char* value;
        fixed (char* p = "日本語のテキスト")
        {
            // The eight characters take three UTF-8 bytes each, 24 in all. The round trip through
            // ConvertFromXmlValue must give the same text back.
            Assert.Equal(0u, Module1.ConvertToXmlValue(null, p, &xml));
        }
        Assert.Equal(Encoding.UTF8.GetBytes("日本語のテキスト"), Bytes(xml));
        Assert.Equal(0u, Module1.ConvertFromXmlValue(null, (byte*)xml, &value));
        Assert.Equal("日本語のテキスト", new string(value));
    }

    [Fact]
    public void AllocConversionBufferChecksItsArgumentsAndSwitchesBuffers()
    {
        sbyte* fixedBuffer = (sbyte*)Native.Block(16u);
        sbyte** slot = (sbyte**)Native.Block(8u);
        *slot = fixedBuffer;
        // A null slot, a negative length and a null fixed buffer must each throw a COMException
        // with the same error code.
        Assert.Equal(-2147024809, Assert.Throws<COMException>(() => Module1.AllocConversionBuffer((sbyte**)null, 4, fixedBuffer, 16)).ErrorCode);
        Assert.Equal(-2147024809, Assert.Throws<COMException>(() => Module1.AllocConversionBuffer(slot, -1, fixedBuffer, 16)).ErrorCode);
        Assert.Equal(-2147024809, Assert.Throws<COMException>(() => Module1.AllocConversionBuffer(slot, 4, (sbyte*)null, 16)).ErrorCode);

        int live = NativeHeap.Live;
        // A 64-byte request is larger than the 16-byte fixed buffer, so it moves to a heap block.
        // Growing to 128 still leaves only one extra block live. Dropping to 8 switches back to
        // the fixed buffer and frees the heap block.
        Module1.AllocConversionBuffer(slot, 64, fixedBuffer, 16);
        Assert.True(*slot != fixedBuffer);
        Module1.AllocConversionBuffer(slot, 128, fixedBuffer, 16);
        Assert.Equal(live + 1, NativeHeap.Live);
        Module1.AllocConversionBuffer(slot, 8, fixedBuffer, 16);
        Assert.True(*slot == fixedBuffer);
        Assert.Equal(live, NativeHeap.Live);
    }

    [Fact]
    public void StringComparisonsOrderByUnsignedUnitsThenLength()
    {
        int Compare(string a, string b)
        {
            byte[] x = Encoding.GetEncoding(28591).GetBytes(a), y = Encoding.GetEncoding(28591).GetBytes(b);
            // Fixing an empty array yields a null pointer, so an empty string is given a one-byte
            // array while its length stays 0.
            fixed (byte* px = x.Length > 0 ? x : new byte[1])
            fixed (byte* py = y.Length > 0 ? y : new byte[1])
                return Module1.CompareStrings((sbyte*)px, (uint)x.Length, (sbyte*)py, (uint)y.Length);
        }
        // Units compare unsigned: 0x80 sorts after 0x7F although it is negative as an sbyte. When
        // one string is a prefix of the other, the shorter one sorts first.
        Assert.Equal(new[] { -1, 1, -1, 1, 0, 1 }, new[] { Compare("abc", "abd"), Compare("abd", "abc"), Compare("ab", "abc"), Compare("abc", "ab"), Compare("abc", "abc"), Compare("\u0080", "\u007f") });

        fixed (char* ab = "ab")
        fixed (char* ac = "ac")
        fixed (char* high = "\u8000")
        {
            // Comparing only the first character of "ab" and "ac" gives 0. U+8000 compares above
            // 'a' because the units are unsigned.
            Assert.Equal(new[] { -1, 1, 0, 1 }, new[] { Module1.CompareChars(ab, ac, 2u), Module1.CompareChars(ac, ab, 2u), Module1.CompareChars(ab, ac, 1u), Module1.CompareChars(high, ab, 1u) });
        }
    }

    [Fact]
    public void DeletingAFileRetriesThreeTimesBeforeGivingUp()
    {
        string path = Path.GetTempFileName();
        Module1.Ripper_DeleteFile(null, Native.Str(path));
        Assert.False(File.Exists(path));

        var watch = Stopwatch.StartNew();
        // The Linux file /proc/version cannot be deleted. The call only gives up after retrying,
        // and that takes at least 55 ms, while the file remains.
        Module1.Ripper_DeleteFile(null, Native.Str("/proc/version"));
        Assert.True(watch.ElapsedMilliseconds >= 55);
        Assert.True(File.Exists("/proc/version"));
    }

    [Fact]
    public void EncodeTypeMapsToItsFormatElseUnknown()
    {
        Assert.Equal(IEncoder.ECustomFormat.Mp3, Module1.EncodeType_to_ECustomFormat(AutoRipFileProperties.EncodeType.Mp3));
        Assert.Equal(IEncoder.ECustomFormat.Aac, Module1.EncodeType_to_ECustomFormat(AutoRipFileProperties.EncodeType.Aac));
        // An encode type without its own format, such as Wma, maps to Unknown.
        Assert.Equal(IEncoder.ECustomFormat.Unknown, Module1.EncodeType_to_ECustomFormat(AutoRipFileProperties.EncodeType.Wma));
    }
}
