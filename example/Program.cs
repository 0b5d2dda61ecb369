// Example host program: does the part of Tormera (the host, not rebuilt here) for the AutoRip and Wishlist components.
using System;
using System.Linq;
using System.Runtime.InteropServices;
using AutoRip;
using ManagedInterfaces;
using TormeraComponents;

static class Program
{
    /// <summary>
    /// Accepted first arguments; Main rejects any other mode before building components.
    /// </summary>
    static readonly string[] s_modes = { "manual", "continuous", "automatic", "play-only" };

    static int Main(string[] args)
    {
        // At least one stream UID must follow the mode, so fewer than two arguments is an error
        // with exit code 2.
        if (args.Length < 2 || !s_modes.Contains(args[0]))
        {
            Console.Error.WriteLine("usage: Host.exe manual|continuous|automatic|play-only STREAM_UID...");
            return 2;
        }

        var host = new TormeraInterfaces();
        var autoRip = AutoRipTormeraComponent.Instance();
        var wishlist = new Wishlist.WishlistTormeraComponent();
        var collector = new InterfacesCollector();
        IntPtr audioCore = Marshal.AllocHGlobal(16);
        // Each component runs init, setAudioCore, getInterfaces and a blocking startUp in turn, so
        // AutoRip is fully started before Wishlist is initialised.
        foreach (ITormeraComponent component in new ITormeraComponent[] { autoRip, wishlist })
        {
            component.init(host);
            component.setAudioCore(audioCore);
            component.getInterfaces(collector);
            component.startUp().Wait();
        }
        // The null-conditional prints an empty name when no track-cut realignment manager was
        // registered with the collector.
        Console.WriteLine($"started: track-cut realignment manager {collector.AutoRipper4TrackCutRealignmentManager?.GetType().Name}, wishes tab started {host.WishesTab.StartedUp}");

        foreach (string uid in args.Skip(1))
        {
            // The mode word is passed through unchanged as the job type.
            host.BussinessLogic.StartJob(uid, args[0]);
            Print(uid, host.BussinessLogic[uid]);
        }

        // Fires the licence-change handler so the following lines can show its effect on feature
        // permission, job counts and each stream's state.
        autoRip.GetBussinessLogic().ManagedRadioBussinessLogic.OnLicenseChanged();
        Console.WriteLine($"licence changed: AutoRip allowed {host.FeaturesValidator.isFeatureAllowed(EnumTormeraFeatures.AutoRip, false)}, jobs left {host.BussinessLogic.ManualJobs.Count + host.BussinessLogic.AutomaticJobs.Count}");
        foreach (string uid in args.Skip(1))
            Print(uid, host.BussinessLogic[uid]);

        autoRip.close();
        wishlist.close();
        Console.WriteLine("closed");
        return 0;
    }

    static void Print(string uid, StreamState s)
    {
        Console.WriteLine($"{uid}: running {s.Running}, recording {s.Recording} ({s.RecordType}), playing {s.Playing}, stop code {s.StopCode}");
    }
}
