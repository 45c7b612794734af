/*
 * Tests riratio's distribution rule and the way its update statements are built and batched,
 * calling Program's private static members through reflection. Distribute sets up
 * CalculateDistribution in the order Program uses: parameters, tables, ratios, total, then the
 * calculation. Run resets the static state that FlushRatio and FlushCmds share: the table name,
 * the batch limit, the open run's markers and the pending cmds list. Run then hands the test a
 * List of the private vvrecord type. The update output is captured so tests can check whether a
 * batch was sent.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

// riratio: the distribution rule and the batching of the update statements, driven as Program drives them.
[Collection("Console")]
public class RiratioTests
{
    static readonly Type program = typeof(CalculateDistribution).Assembly.GetType("riratio.Program");
    /// <summary>
    /// vvrecord is a private nested type, so records and lists of it are built through reflection.
    /// </summary>
    static readonly Type record = program.GetNestedType("vvrecord", BindingFlags.NonPublic);
    const BindingFlags Static = BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;

    static long[] Distribute(int total, int minimum, params int[] ratios)
    {
        var cd = new CalculateDistribution();
        // SetParameters must come before InitTables, and the ratios are set after it.
        cd.SetParameters(ratios.Length, minimum);
        cd.InitTables();
        for (int i = 0; i < ratios.Length; i++)
            cd.SetRatio(i, ratios[i]);
        cd.TotToHandle = total;
        cd.CalculateQuantities();
        return Enumerable.Range(0, ratios.Length).Select(i => cd.GetResult(i)).ToArray();
    }

    [Fact]
    public void Distribution_ShareIsCutToOneDecimalAndLeftoversGoByPivot()
    {
        // Ten over three equal ratios leaves one unit over after the even share of three, and the
        // first line receives it. Zero to hand gives zeros.
        Assert.Equal(new long[] { 4, 3, 3 }, Distribute(10, 0, 1, 1, 1));
        Assert.Equal(new long[] { 3, 0, 2 }, Distribute(5, 0, 2, 0, 2));
        Assert.Equal(new long[] { 0, 0 }, Distribute(0, 0, 1, 1));
    }

    [Fact]
    public void Distribution_MinimumPassGivesEveryLineItsMinimumFirst()
    {
        // With no minimum, all three units go to the line with ratio 10. With a minimum of 1, each
        // line takes one first, which uses up the total.
        Assert.Equal(new long[] { 3, 0, 0 }, Distribute(3, 0, 10, 1, 1));
        Assert.Equal(new long[] { 1, 1, 1 }, Distribute(3, 1, 10, 1, 1));
    }

    static object Record(long entry, long group, int qty, int ratio)
    {
        return Activator.CreateInstance(record, entry, group, qty, ratio);
    }

    static string Run(int maxCommands, Action<IList> groups)
    {
        program.GetField("purchase_vv_table", Static).SetValue(null, "[T]");
        program.GetField("max_commands", Static).SetValue(null, maxCommands);
        foreach (var f in new[] { "prev_qty", "begin_entry", "prev_entry" })
            program.GetField(f, Static).SetValue(null, f == "prev_qty" ? (object)(-1) : (object)(-1L));
        ((IList)program.GetField("cmds", Static).GetValue(null)).Clear();
        var output = new StringWriter();
        var old = Console.Out;
        Console.SetOut(output);
        try
        {
            var list = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(record));
            groups(list);
        }
        finally { Console.SetOut(old); }
        return output.ToString();
    }

    static void FlushRatio(IList list)
    {
        // The second argument is the connection. It is null here, so any batch that is actually
        // sent fails.
        program.GetMethod("FlushRatio", Static).Invoke(null, new object[] { list, null });
    }

    static IList Cmds()
    {
        return (IList)program.GetField("cmds", Static).GetValue(null);
    }

    [Fact]
    public void FlushRatio_WritesEachLinesShareAndJoinsEqualRunsIntoOneUpdate()
    {
        object[] first = null;
        string output = Run(100, list =>
        {
            first = new[] { Record(1, 7, 8, 1), Record(2, 7, 8, 1), Record(3, 7, 8, 1), Record(4, 7, 8, 1) };
            foreach (var r in first) list.Add(r);
            FlushRatio(list);
            // The run of entries 1 to 4 is still open after the first group, so no statement is
            // written yet.
            Assert.Empty(Cmds());
            list.Add(Record(5, 8, 3, 1));
            list.Add(Record(6, 8, 3, 2));
            FlushRatio(list);
            // entries 7 and 9 are not read (no allocated quantity): no range may cover them
            list.Add(Record(8, 9, 4, 1));
            list.Add(Record(10, 9, 4, 1));
            FlushRatio(list);
        });
        Assert.All(first, r => Assert.Equal(2, (int)record.GetField("order_qty").GetValue(r)));
        Assert.Equal(new[] {
            "update [T] set [Order Quantity] = 2 where [Entry No_] between 1 and 4",
            "update [T] set [Order Quantity] = 1 where [Entry No_] = 5",
            "update [T] set [Order Quantity] = 2 where [Entry No_] = 6",
            "update [T] set [Order Quantity] = 2 where [Entry No_] = 8" }, Cmds().Cast<string>());
        // No batch reached the limit of 100, so nothing was flushed or printed.
        Assert.Equal("", output);
    }

    [Fact]
    public void FlushCmds_SendsTheBatchAtMaxCommandsAndAtTheFinalCall()
    {
        // A limit of 1 sends the batch as soon as one statement is queued.
        string output = Run(1, list =>
        {
            list.Add(Record(1, 7, 4, 1));
            list.Add(Record(2, 7, 4, 3));
            // the first run closes at entry 2; the batch of one is sent (no connection here: it fails, which ends the run)
            Assert.Throws<TargetInvocationException>(() => FlushRatio(list));
            // The group's records are removed from the list even though the send failed.
            Assert.Empty(list);
        });
        Assert.Contains("Flushing", output);
        Assert.DoesNotContain("Done.", output);
        Assert.Empty(Cmds());

        // With a high limit, the single open run is only written and sent by the final FlushCmds
        // call, which fails on the null connection.
        output = Run(100, list =>
        {
            list.Add(Record(1, 7, 4, 1));
            FlushRatio(list);
            Assert.Empty(Cmds());
            Assert.Throws<TargetInvocationException>(() => program.GetMethod("FlushCmds", Static).Invoke(null, new object[] { null, null }));
        });
        Assert.Contains("Flushing", output);
        Assert.DoesNotContain("Done.", output);
        Assert.Empty(Cmds());
    }
}
