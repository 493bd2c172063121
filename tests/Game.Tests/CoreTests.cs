using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using DDZCSharpTips;
using UnityEngine;
using Xunit;
using Assert = Xunit.Assert;

// Jobs J1, J2, J12, J19, J20, J21 of issue 2 and the rules they rest on: the card-hint engine,
// the utilities, ThreadManager/CenterTimer scheduling on the stand-in player loop, local settings.
//
// Card encoding (from HandCards/CardStyle): suit in the high nibble (0x10..0x40), rank in the low
// nibble (3..10, J=0xB, Q=0xC, K=0xD, A=0xE, 2=0xF); 0x01/0x02 are the small/large joker; a value of
// 80 (0x50) or more is the wildcard, and 0x5R is the wildcard played as rank R.
public class CoreTests
{
    // 3s 3h 4 5 6 7 8 8 8 K K 2 SmallJoker; positions 0..12
    static readonly int[] Hand = { 0x13, 0x23, 0x14, 0x15, 0x16, 0x17, 0x18, 0x28, 0x38, 0x1D, 0x2D, 0x1F, 0x01 };
    static readonly int[] HandWild = Hand.Concat(new[] { 80 }).ToArray();
    static readonly int[] Pair5 = { 0x15, 0x25 };
    static readonly int[] Straight3To7 = { 0x13, 0x14, 0x15, 0x16, 0x17 };

    static int[][] At(params int[] pos) { return pos.Select(p => new[] { p, Hand[p] }).ToArray(); }

    static int[] Tap(int[][] selected, int[][] operated, int[] pre, int[] hand = null)
    {
        return DDZNetCardUtils.OperationCards(hand ?? Hand, selected, operated, pre);
    }

    // ---------------- J1: card hints and play checks ----------------

    [Fact]
    public void J1_HintsAndPlayChecksOnRealHands()
    {
        // Against a pair of 5s: the 8s split from the triple and the Ks.
        Assert.Equal(new[] { new[] { 0x18, 0x28 }, new[] { 0x1D, 0x2D } }, DDZNetCardUtils.Hints(Hand, Pair5));
        // With the wildcard also the bomb 8888 (placed before the 8s) and the joker bomb (wildcard as 0x02).
        Assert.Equal(new[] { new[] { 0x18, 0x28, 0x38, 0x58 }, new[] { 0x18, 0x28 }, new[] { 0x1D, 0x2D }, new[] { 0x01, 0x52 } },
            DDZNetCardUtils.Hints(HandWild, Pair5));
        // Against A A only the wildcard makes a pair of 2s.
        Assert.Equal(new[] { 0x1F, 0x5F }, DDZNetCardUtils.Hints(HandWild, new[] { 0x1E, 0x2E })[0]);

        Assert.Equal(new[] { 0x13, 0x14, 0x15, 0x16, 0x17, 0x18 }, DDZNetCardUtils.GetMaxCardsVal(Hand));
        // A plane takes one pair per triple from outside it; a triple takes the pair of another rank, or its lowest single.
        int[] plane45 = { 0x14, 0x24, 0x34, 0x15, 0x25, 0x35, 0x19, 0x29, 0x1B, 0x2B };
        Assert.Equal(plane45, DDZNetCardUtils.GetMaxCardsVal(plane45.Concat(new[] { 0x1D, 0x2D, 0x1E }).ToArray()));
        Assert.Equal(new[] { 0x13, 0x23, 0x33, 0x19, 0x29 }, DDZNetCardUtils.GetMaxCardsVal(new[] { 0x13, 0x23, 0x33, 0x19, 0x29, 0x1D }));
        Assert.Equal(new[] { 0x13, 0x1B, 0x2B, 0x3B }, DDZNetCardUtils.GetMaxCardsVal(new[] { 0x1B, 0x2B, 0x3B, 0x13, 0x1D, 0x1E }));

        Assert.Equal(new[] { 0x18, 0x28 }, DDZNetCardUtils.CheckCardOut(new[] { 0x18, 0x28 }, Pair5));
        Assert.Null(DDZNetCardUtils.CheckCardOut(new[] { 0x13, 0x23 }, Pair5));
        Assert.Equal(new[] { 0x18, 0x58 }, DDZNetCardUtils.CheckCardOut(new[] { 0x18, 80 }, Pair5));
        Assert.Equal(new[] { 0x13, 0x14, 0x15, 0x17, 0x56 }, DDZNetCardUtils.CheckCardOut(new[] { 0x13, 0x14, 0x15, 0x17, 80 }));
        // The wildcard fills the 10 below J Q K A; 33 44 55 with a stray 9, or 333 44 55 9, is no play with one wildcard.
        Assert.Equal(new[] { 0x1B, 0x1C, 0x1D, 0x1E, 0x5A }, DDZNetCardUtils.CheckCardOut(new[] { 0x1B, 0x1C, 0x1D, 0x1E, 80 }));
        Assert.Null(DDZNetCardUtils.CheckCardOut(new[] { 0x13, 0x23, 0x14, 0x24, 0x15, 0x25, 0x19, 80 }));
        Assert.Null(DDZNetCardUtils.CheckCardOut(new[] { 0x13, 0x23, 0x33, 0x14, 0x24, 0x15, 0x25, 0x19, 80 }));

        Assert.True(DDZNetCardUtils.IsValidStyle(Straight3To7.ToList()));
        Assert.False(DDZNetCardUtils.IsValidStyle(new List<int> { 0x13, 0x14 }));

        // Tapping the 4 against 3..7 foresees 4..8; with the wildcard, tapping the 5 gives 5..9 with the wildcard as 9.
        Assert.Equal(new[] { 0x14, 0x15, 0x16, 0x17, 0x18 }, DDZNetCardUtils.Forsee(Hand, Straight3To7, new[] { 0x14 }));
        Assert.Equal(new[] { 0x15, 0x16, 0x17, 0x18, 0x59 }, DDZNetCardUtils.Forsee(HandWild, Straight3To7, new[] { 0x15 }));
    }

    [Fact]
    public void J1_PlayMustBeatThePreviousOne()
    {
        // An equal pair, a longer straight and a different style do not beat; bombs beat anything
        // but a bigger bomb, and the joker bomb (also one joker plus the wildcard) beats 2222.
        Assert.Null(DDZNetCardUtils.CheckCardOut(new[] { 0x35, 0x45 }, Pair5));
        Assert.Null(DDZNetCardUtils.CheckCardOut(new[] { 0x14, 0x15, 0x16, 0x17, 0x18, 0x19 }, Straight3To7));
        Assert.Null(DDZNetCardUtils.CheckCardOut(Straight3To7, new[] { 0x1F, 0x2F }));
        Assert.NotNull(DDZNetCardUtils.CheckCardOut(new[] { 0x13, 0x23, 0x33, 0x43 }, new[] { 0x1F, 0x2F }));
        Assert.Null(DDZNetCardUtils.CheckCardOut(new[] { 0x13, 0x23, 0x33, 0x43 }, new[] { 0x14, 0x24, 0x34, 0x44 }));
        int[] twos = { 0x1F, 0x2F, 0x3F, 0x4F };
        Assert.Equal(new[] { 0x01, 0x02 }, DDZNetCardUtils.CheckCardOut(new[] { 0x01, 0x02 }, twos));
        Assert.Equal(new[] { 0x01, 0x52 }, DDZNetCardUtils.CheckCardOut(new[] { 0x01, 80 }, twos));
        // A bomb from three 3s and the wildcard beats a pair.
        Assert.Equal(new[] { 0x13, 0x23, 0x33, 0x53 }, DDZNetCardUtils.CheckCardOut(new[] { 0x13, 0x23, 0x33, 80 }, Pair5));
    }

    [Fact]
    public void J1_HintsWithoutAnswerOrWithBombs()
    {
        // Nothing in Hand beats a bomb of 5s; against a single 9: the 2, the joker, then a K split from its pair.
        Assert.Empty(DDZNetCardUtils.Hints(Hand, new[] { 0x15, 0x25, 0x35, 0x45 }));
        Assert.Equal(new[] { new[] { 0x1F }, new[] { 0x01 }, new[] { 0x1D } }, DDZNetCardUtils.Hints(Hand, new[] { 0x19 }));
        // A straight is answered by the next higher straight of the same length.
        Assert.Equal(new[] { new[] { 0x14, 0x15, 0x16, 0x17, 0x18 } }, DDZNetCardUtils.Hints(Hand, Straight3To7));
        // Only one answer that uses no wildcard: its top card is offered as the wildcard instead.
        Assert.Equal(new[] { new[] { 0x59, 0x29 } }, DDZNetCardUtils.Hints(new[] { 0x19, 0x29, 80 }, Pair5));
        // A low bomb beats a longer straight that starts above it.
        int[] fours = { 0x14, 0x24, 0x34, 0x44 };
        Assert.Equal(new[] { fours }, DDZNetCardUtils.Hints(fours, new[] { 0x18, 0x19, 0x1A, 0x1B, 0x1C }));
        // A plane 444555666 with one spare single takes the pair of Js for its other two wings.
        int[] plane = { 0x14, 0x24, 0x34, 0x15, 0x25, 0x35, 0x16, 0x26, 0x36, 0x19, 0x1B, 0x2B };
        Assert.Equal(new[] { plane }, DDZNetCardUtils.Hints(plane, new[] { 0x13, 0x23, 0x33, 0x14, 0x24, 0x34, 0x15, 0x25, 0x35, 0x17, 0x18, 0x19 }));
        // Forsee gives nothing when the previous play is no chain.
        Assert.Empty(DDZNetCardUtils.Forsee(Hand, Pair5, new[] { 0x18 }));
    }

    [Fact]
    public void J1_StylesOfWholePlays()
    {
        Func<int[], CardStyle> style = c => CardStyle.FromCardsValue(c.ToList());
        // Ranks 2 and the jokers never join a chain.
        Assert.Equal(ECardStyle.Invalid, style(new[] { 0x1D, 0x1E, 0x1F, 0x13, 0x14 }).Style);
        Assert.Equal(ECardStyle.Invalid, style(new[] { 0x1D, 0x2D, 0x1E, 0x2E, 0x1F, 0x2F }).Style);
        Assert.Equal(ECardStyle.Double_Chain, style(new[] { 0x1C, 0x2C, 0x1D, 0x2D, 0x1E, 0x2E }).Style);
        var quad = style(new[] { 0x15, 0x25, 0x35, 0x45, 0x19, 0x29, 0x1A, 0x2A });
        Assert.Equal(ECardStyle.Quad_Double, quad.Style);
        Assert.Equal(new[] { 2, 2, 2, 2, 6, 7, 6, 7 }, quad.Index());
        Assert.Equal(new[] { 13, 14 }, CardStyle.JokerBoom.Index());
        Assert.Equal(ECardStyle.Triple_Chain_Two, style(new[] { 0x13, 0x23, 0x33, 0x14, 0x24, 0x34, 0x19, 0x29, 0x1A, 0x2A }).Style);
        // Five triples 3..7 with five single wings: a plane with singles, 20 cards.
        var plane = new List<int>();
        for (int r = 3; r <= 7; r++) plane.AddRange(new[] { 0x10 | r, 0x20 | r, 0x30 | r });
        plane.AddRange(new[] { 0x19, 0x1A, 0x1B, 0x1C, 0x1D });
        var s = CardStyle.FromCardsValue(plane);
        Assert.Equal(ECardStyle.Triple_Chain_One, s.Style);
        Assert.Equal(20, s.GetCardsCount());
        Assert.Equal(20, s.Index().Count);
        // With the wildcard the fourth 4 of 4444 555 is a wing, and 999 beside 444 555 gives two pairs.
        int lz = 0;
        Assert.Equal(new[] { 1 }, CardStyle.FromCardsValueWithLaizi(new List<int> { 0x14, 0x24, 0x34, 0x44, 0x15, 0x25, 0x35, 80 }, ref lz, ECardStyle.Invalid).Extra);
        Assert.Equal(new[] { 6, 6 }, CardStyle.FromCardsValueWithLaizi(new List<int> { 0x14, 0x24, 0x34, 0x15, 0x25, 0x35, 0x19, 0x29, 0x39, 80 }, ref lz, ECardStyle.Invalid).Extra);
        // A joker read from ToCardValues goes back into a flag table and out again.
        var flags = new HandCardsFlag();
        flags.AddCards(new HandCards(new List<int> { 0x13, 0x01 }).ToCardValues());
        flags.RemoveCard(0x01);
        Assert.Equal(new[] { 0x13 }, flags.ToCardValues());
        // A two-triple plane and one single take two plays; with a second single it is the last play.
        var split = new SplitType();
        split.AddTripleChain(0, 1);
        split.AddSingle(5);
        Assert.Equal(2, split.MinStepCount());
        split.AddSingle(6);
        Assert.True(split.GetLastShotCardStyle(out CardStyle last));
        Assert.Equal(ECardStyle.Triple_Chain_One, last.Style);
    }

    // ---------------- J2: card selection by tap and swipe ----------------

    [Fact]
    public void J2_TapAndSwipeSelectCards()
    {
        // A tap on an 8 against a pair of 5s takes the pair of 8s.
        Assert.Equal(new[] { 0x18, 0x28 }, Tap(At(), At(6), Pair5));
        Assert.Equal(DDZNetCardUtils.SwipeOp.ClickUp, DDZNetCardUtils.CurrentSwipeOp);
        // A tap on a selected card unselects it.
        Assert.Equal(new[] { 0x14 }, Tap(At(2, 3), At(3), new int[0]));
        Assert.Equal(DDZNetCardUtils.SwipeOp.ClickDown, DDZNetCardUtils.CurrentSwipeOp);
        // A fresh swipe over 4..8 gives the straight.
        Assert.Equal(new[] { 0x14, 0x15, 0x16, 0x17, 0x18 }, Tap(At(), At(2, 3, 4, 5, 6), new int[0]));
        Assert.Equal(DDZNetCardUtils.SwipeOp.ReSwipeUp, DDZNetCardUtils.CurrentSwipeOp);
        // A swipe one card past a selection of three keeps it and gives the skipped card inside.
        Assert.Equal(new[] { 0x15 }, Tap(At(2, 4, 5), At(2, 3, 4, 5), new int[0]));
        Assert.Equal(DDZNetCardUtils.SwipeOp.Reset, DDZNetCardUtils.CurrentSwipeOp);
        // A short swipe over part of a selection toggles the cards covered by only one of them.
        Assert.Equal(new[] { 0x16, 0x14 }, Tap(At(2, 3), At(3, 4), new int[0]));
        Assert.Equal(DDZNetCardUtils.SwipeOp.SwipeUpDown, DDZNetCardUtils.CurrentSwipeOp);
    }

    [Fact]
    public void J2_TapCompletesPlaysAndSwipeReachingFarIsFresh()
    {
        // Leading, the 3 selected and the 4 tapped start a straight 3..7 (the triple 8 is not broken).
        Assert.Equal(new[] { 0x13, 0x14, 0x15, 0x16, 0x17 }, Tap(At(0), At(2), new int[0]));
        // Against a triple the tap takes the whole triple; a lone tap when leading stays as it is.
        Assert.Equal(new[] { 0x18, 0x28, 0x38 }, Tap(At(), At(6), new[] { 0x17, 0x27, 0x37 }));
        Assert.Equal(new[] { 0x14 }, Tap(At(), At(2), new int[0]));
        // A K cannot beat A A even with the wildcard in hand: the tap stays a single K.
        Assert.Equal(new[] { 0x1D }, Tap(At(), At(9), new[] { 0x1E, 0x2E }, HandWild));
        // Swiping two or more cards past the selection starts afresh from the swiped cards.
        Assert.Equal(new[] { 0x14, 0x15, 0x16, 0x17, 0x18 }, Tap(At(5, 6), At(2, 3, 4, 5, 6), new int[0]));
        Assert.Equal(DDZNetCardUtils.SwipeOp.ReSwipeUp, DDZNetCardUtils.CurrentSwipeOp);
        // A swipe over no card selects nothing; a missing previous play fails to an empty result.
        Assert.Empty(Tap(At(2), At(), new int[0]));
        Assert.Empty(Tap(At(), At(2), null));
    }

    // ---------------- J19: utilities ----------------

    class Recorder : IDisposable
    {
        readonly TextWriter m_old = Console.Out;
        readonly StringWriter m_out = new StringWriter();
        public Recorder() { Console.SetOut(m_out); }
        public string Text { get { return m_out.ToString(); } }
        public void Dispose() { Console.SetOut(m_old); }
    }

    [Fact]
    public void J19_Utilities()
    {
        StandInPlayerLoop.Reset();
        string dir = Path.Combine(Path.GetTempPath(), "core-j19-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        try
        {
            string file = Path.Combine(dir, "abc.txt");
            File.WriteAllText(file, "abc");
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Util.MD5File(file));
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Util.MD5String("abc"));
            Assert.Equal("", Util.MD5String(""));
            Assert.Equal("5paX5Zyw5Li7", Util.Base64Encode("斗地主"));
            Assert.Equal("斗地主", Util.Base64Decode("5paX5Zyw5Li7"));
            Assert.Equal("AQL/", Util.Base64Encode(new byte[] { 1, 2, 255 }));
            Assert.Equal("a/b/", Util.FixPathEndWith("a/b", "/"));
            Assert.Equal("a/b/", Util.FixPathEndWithSlash("a/b/"));
            Assert.Equal("512B", Util.FormatByteSize(512));
            Assert.Equal("3MB", Util.FormatByteSize(3 * 1024 * 1024));

            string got = null;
            Action<string> onJson = s => got = s;
            Action onPlain = () => got += "+";
            Messenger.AddListener("CORE_J19", onJson);
            Messenger.AddListener("CORE_J19", onPlain);
            try { Util.Broadcast("CORE_J19", "{\"a\":1}"); Util.Broadcast("CORE_J19"); }
            finally { Messenger.RemoveListener("CORE_J19", onJson); Messenger.RemoveListener("CORE_J19", onPlain); }
            Assert.Equal("{\"a\":1}+", got);

            Assert.Equal(new byte[] { 0x0A, 0xFF }, ByteTool.HexStrToBytes("0aFF"));
            Assert.Equal("0aff", ByteTool.BytesToHexStr(new byte[] { 0x0A, 0xFF }, 0, 2));

            DateTime t = SystemTime.ToDateTime(1500000000);
            Assert.Equal(new DateTime(2017, 7, 14, 2, 40, 0, DateTimeKind.Utc), t.ToUniversalTime());
            Assert.Equal(1500000000, t.Timestamp());
            Assert.Equal(14, SystemTime.GetRandomNow().Length);

            var dic = new Dictionary<string, int> { { "a", 1 } };
            dic.SetValue("a", 2);
            dic.SetValue("b", 3);
            Assert.Equal(2, dic.GetValue("a"));
            Assert.Equal(new List<int> { 2, 3 }, dic.GetValues());
            int sum = 0;
            dic.Foreach((k, v) => { sum += v; dic.Remove(k); });
            Assert.Equal(5, sum);
            Assert.Null(dic.GetValues());

            var root = new GameObject("root");
            root.layer = 5;
            Transform child = root.transform.AddEmptyChild("child");
            Assert.Equal(5, child.gameObject.layer);
            Assert.Same(child, root.transform.FindChildIf("child"));
            Assert.Same(child, root.transform.GetLastChild());
            Transform made = root.transform.FindChildIf("made");
            Assert.Equal(2, root.transform.childCount);
            Renderer r = made.gameObject.GetComponentIf<Renderer>();
            Assert.Same(r, made.gameObject.GetComponentIf<Renderer>());
            Assert.Same(r, made.gameObject.GetComponentIf(r));

            // RC4 test vector: key "Key", "Plaintext" -> BBF316E8D940AF0AD3; encrypting again decrypts.
            byte[] data = Encoding.ASCII.GetBytes("Plaintext");
            EncyptTools.DoRC4Encypt("Key", data);
            Assert.Equal("bbf316e8d940af0ad3", ByteTool.BytesToHexStr(data, 0, data.Length));
            EncyptTools.DoRC4Encypt("Key", data);
            Assert.Equal("Plaintext", Encoding.ASCII.GetString(data));

            using (var rec = new Recorder())
            {
                ProfilerTool.BeginWatch("core-watch");
                ProfilerTool.EndWatch("core-watch", "load");
                ProfilerTool.EndWatch("never-begun");
                Assert.Contains("[Watcher] load, Time: ", rec.Text);
                Assert.DoesNotContain("never-begun", rec.Text);
            }

            // FPSCounter as a coroutine: 40 frames of 1/60 s give 60 frames per second for the first interval.
            StandInPlayerLoop.Tick(1f / 60f);
            var fps = new FPSCounter();
            ThreadManager.Instance.StartCoroutine(fps.Update());
            for (int i = 0; i < 40; i++) StandInPlayerLoop.Tick(1f / 60f);
            Assert.InRange(fps.current, 59.9f, 60.1f);
        }
        finally
        {
            StandInPlayerLoop.Reset();
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void J19_MessengerDeliversBySignature()
    {
        // Broadcasting with nobody listening, or removing a listener never added, does nothing.
        Messenger.Broadcast("CORE_NOBODY");
        Messenger.Broadcast("CORE_NOBODY", 1, "x", 2f);
        Action never = () => { };
        Messenger.RemoveListener("CORE_NOBODY", never);

        // network.notReachable is sent both without and with the socket id: each listener gets its own
        // form (a name of this test's own, so listeners other tests leave behind cannot answer).
        const string Evt = "CORE_notReachable";
        var calls = new List<string>();
        Action plain = () => calls.Add("plain");
        Action<int> withId = id => calls.Add("id" + id);
        Action selfRemoving = null;
        selfRemoving = () => { calls.Add("once"); Messenger.RemoveListener(Evt, selfRemoving); };
        Messenger.AddListener(Evt, plain);
        Messenger.AddListener(Evt, selfRemoving);
        Messenger.AddListener(Evt, withId);
        try
        {
            Messenger.Broadcast(Evt);
            Messenger.Broadcast(Evt, 7);
            Messenger.Broadcast(Evt);
        }
        finally
        {
            Messenger.RemoveListener(Evt, plain);
            Messenger.RemoveListener(Evt, withId);
        }
        Assert.Equal(new[] { "plain", "once", "id7", "plain" }, calls);
        Messenger.Broadcast(Evt);
        Assert.Equal(4, calls.Count);
    }

    // ---------------- J20: scheduling ----------------

    class Counter : IUpdate
    {
        public int Count;
        public void Update() { Count++; }
    }

    [Fact]
    public void J20_ThreadManagerAndCenterTimerOnThePlayerLoop()
    {
        StandInPlayerLoop.Reset();
        try
        {
            ThreadManager tm = ThreadManager.Instance;
            int mainId = Thread.CurrentThread.ManagedThreadId;

            // MainThread from another thread runs on the next frame, on the thread that ticks.
            int ranOn = 0;
            var other = new Thread(() => tm.MainThread(() => ranOn = Thread.CurrentThread.ManagedThreadId));
            other.Start();
            other.Join();
            Assert.Equal(0, ranOn);
            StandInPlayerLoop.Tick(0.1f);
            Assert.Equal(mainId, ranOn);

            int childId = 0;
            tm.ChildThread(() => childId = Thread.CurrentThread.ManagedThreadId);
            Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref childId) != 0, 5000));
            Assert.NotEqual(mainId, childId);
            // once the first task has finished, a later one runs too
            int second = 0;
            SpinWait.SpinUntil(() => { tm.ChildThread(() => second = 1); return Volatile.Read(ref second) != 0; }, 5000);
            Assert.Equal(1, second);

            bool delayed = false;
            tm.DealyCall(0.5f, () => delayed = true);
            StandInPlayerLoop.Tick(0.3f);
            Assert.False(delayed);
            StandInPlayerLoop.Tick(0.3f);
            Assert.True(delayed);

            var counter = new Counter();
            tm.AddUpdate(counter);
            tm.AddUpdate(counter);
            StandInPlayerLoop.Tick(0.1f);
            StandInPlayerLoop.Tick(0.1f);
            tm.RemoveUpdate(counter);
            StandInPlayerLoop.Tick(0.1f);
            Assert.Equal(2, counter.Count);

            // CenterTimer held on a GameObject ticks a one-shot Timer: it fires once when its time is up.
            new GameObject("CenterTimer").AddComponent<CenterTimer>();
            int fired = 0;
            var timer = new Timer(1f);
            timer.OnCallBack += () => fired++;
            timer.Start();
            StandInPlayerLoop.Tick(0.5f);
            Assert.Equal(0, fired);
            StandInPlayerLoop.Tick(0.5f);
            Assert.Equal(1, fired);
            StandInPlayerLoop.Tick(1f);
            StandInPlayerLoop.Tick(1f);
            Assert.Equal(1, fired);
        }
        finally
        {
            StandInPlayerLoop.Reset();
        }
    }

    [Fact]
    public void J20_MainThreadRunsAtOnceOnTheMainThread()
    {
        StandInPlayerLoop.Reset();
        try
        {
            ThreadManager tm = ThreadManager.Instance;
            Assert.True(tm.IsMainThread);
            bool ran = false;
            tm.MainThread(() => ran = true);
            Assert.True(ran);
            bool other = true;
            var t = new Thread(() => other = tm.IsMainThread);
            t.Start();
            t.Join();
            Assert.False(other);
        }
        finally
        {
            StandInPlayerLoop.Reset();
        }
    }

    [Fact]
    public void J20_TimerRestartCancelAndLoop()
    {
        StandInPlayerLoop.Reset();
        var timers = new List<Timer>();
        try
        {
            new GameObject("CenterTimer").AddComponent<CenterTimer>();
            // As UILoadingCircle does: Cancel then Start again restarts the countdown from the full time.
            int hidden = 0;
            var hide = new Timer(1f, false);
            timers.Add(hide);
            hide.OnCallBack += () => hidden++;
            hide.Cancel();
            hide.Start();
            StandInPlayerLoop.Tick(0.8f);
            hide.Cancel();
            hide.Start();
            StandInPlayerLoop.Tick(0.8f);
            Assert.Equal(0, hidden);
            StandInPlayerLoop.Tick(0.3f);
            Assert.Equal(1, hidden);
            // A cancelled timer never fires; a looping one fires every period until cancelled.
            int cancelled = 0, looped = 0;
            var c = new Timer(0.5f);
            timers.Add(c);
            c.OnCallBack += () => cancelled++;
            c.Start();
            c.Cancel();
            var loop = new Timer(0.5f, true);
            timers.Add(loop);
            loop.OnCallBack += () => looped++;
            loop.Start();
            for (int i = 0; i < 4; i++) StandInPlayerLoop.Tick(0.5f);
            loop.Cancel();
            StandInPlayerLoop.Tick(0.5f);
            Assert.Equal(0, cancelled);
            Assert.Equal(4, looped);
        }
        finally
        {
            foreach (var t in timers) t.Cancel();
            StandInPlayerLoop.Reset();
        }
    }

    // ---------------- J12: local settings ----------------

    [Serializable]
    public class Profile
    {
        public string Name;
        public List<int> Scores;
    }

    [Fact]
    public void J12_SettingsSurviveAReload()
    {
        string dir = Path.Combine(Path.GetTempPath(), "core-j12-" + Guid.NewGuid().ToString("N"));
        string old = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS_FILE");
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_FILE", Path.Combine(dir, "prefs.json"));
        PlayerPrefs.Reload();
        try
        {
            UnitySetting.SetBool("sound", true);
            UnitySetting.SetInt("coins", 1200);
            UnitySetting.SetFloat("volume", 0.75f);
            UnitySetting.SetString("user", "玩家1");
            UnitySetting.SetObject("profile", new Profile { Name = "p", Scores = new List<int> { 3, 5 } });
            UnitySetting.SetString("gone", "x");
            UnitySetting.Remove("gone");
            UnitySetting.Save();
            PlayerPrefs.Reload();

            Assert.True(UnitySetting.GetBool("sound"));
            Assert.Equal(1200, UnitySetting.GetInt("coins"));
            Assert.Equal(0.75f, UnitySetting.GetFloat("volume"));
            Assert.Equal("玩家1", UnitySetting.GetString("user"));
            Profile p = UnitySetting.GetObject<Profile>("profile");
            Assert.Equal("p", p.Name);
            Assert.Equal(new List<int> { 3, 5 }, p.Scores);
            Assert.True(UnitySetting.Has("coins"));
            Assert.False(UnitySetting.Has("gone"));
            // Missing keys give the defaults.
            Assert.True(UnitySetting.GetBool("none", true));
            Assert.Equal(-1, UnitySetting.GetInt("none", -1));
            Assert.Null(UnitySetting.GetString("none"));
            Assert.Same(p, UnitySetting.GetObject("none", p));
        }
        finally
        {
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS_FILE", old);
            PlayerPrefs.Reload();
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }
    }

    // ---------------- J21: rotating and scrolling ----------------

    static float[] Euler(Transform t)
    {
        Vector3 e = t.localEulerAngles;
        return new[] { e.x, e.y, e.z }.Select(v => (float)Math.Round(v, 2) % 360f).ToArray();
    }

    [Fact]
    public void J21_RotateAndScrollAsFramesPass()
    {
        StandInPlayerLoop.Reset();
        try
        {
            var spinner = new GameObject("spinner").AddComponent<RotateThis>();
            spinner.rotationSpeedX = 0f;
            spinner.rotationSpeedZ = 90f;
            spinner.delay = 0.45f;
            for (int i = 0; i < 4; i++) StandInPlayerLoop.Tick(0.1f);
            Assert.Equal(0f, spinner.transform.localEulerAngles.z, 3);
            for (int i = 0; i < 10; i++) StandInPlayerLoop.Tick(0.1f);
            Assert.Equal(90f, spinner.transform.localEulerAngles.z, 2);

            // On an object turned 90 degrees about Y, a spin about X goes around its own X axis
            // when local and around the world X axis (its own Z) when not.
            var own = new GameObject("own").AddComponent<RotateThis>();
            var world = new GameObject("world").AddComponent<RotateThis>();
            world.local = false;
            foreach (var r in new[] { own, world })
            {
                r.rotationSpeedX = 45f;
                r.transform.Rotate(new Vector3(0f, 90f, 0f));
            }
            StandInPlayerLoop.Tick(1f);
            Assert.Equal(new[] { 45f, 90f, 0f }, Euler(own.transform));
            Assert.Equal(new[] { 0f, 90f, 45f }, Euler(world.transform));

            var scroll = new GameObject("scroll");
            Renderer renderer = scroll.AddComponent<Renderer>();
            var anim = scroll.AddComponent<AnimationScrollTextureX>();
            for (int i = 0; i < 20; i++) StandInPlayerLoop.Tick(0.1f);
            Assert.Equal(-0.5f, renderer.material.mainTextureOffset.x, 3);
            scroll.SetActive(false);
            Assert.Equal(0f, anim.tmpTime);
        }
        finally
        {
            StandInPlayerLoop.Reset();
        }
    }
}
