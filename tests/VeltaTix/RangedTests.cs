/*
 * Tests the VeltaTix range types and the weighted picker with many random draws. Every draw must
 * stay in bounds, and each source, the global Random or a seeded System.Random, must reach both
 * ends of its range. The tests also check the derived values (width, unclamped lerp, normalised
 * position) and that a seeded weighted pick leaves the global Random sequence unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VeltaTix;
using Xunit;

public class RangedTests : SceneTest
{
    static void Spread(IEnumerable<float> draws, float min, float max)
    {
        // At least one draw must fall in the bottom quarter and one in the top quarter; for 10–20
        // that means below 12.5 and above 17.5.
        Assert.Contains(draws, v => v < min + (max - min) / 4f);
        Assert.Contains(draws, v => v > max - (max - min) / 4f);
    }

    [Fact]
    public void RangedFloat_DrawsInRange_Maps_And_OrdersReversedBounds()
    {
        // Bounds given high-first are swapped into min 10 and max 20.
        var range = new RangedFloat(20f, 10f);
        Assert.Equal(10f, range.m_min);
        Assert.Equal(20f, range.m_max);
        var generator = new System.Random(3);
        var draws = new List<float>();
        for (int i = 0; i < 200; i++)
        {
            draws.Add(range.GetRandomValue());
            draws.Add(range.GetRandomValue(generator));
            // draws[^2] and draws[^1] are the pair just added, one from each source.
            Assert.True(range.IsValueInRange(draws[^2]) && range.IsValueInRange(draws[^1]));
        }
        // Both ways spread over the range: each gives draws in its low and its high quarter.
        Spread(draws.Where((v, i) => i % 2 == 0), 10f, 20f);
        Spread(draws.Where((v, i) => i % 2 == 1), 10f, 20f);
        Assert.Equal(10f, range.GetRange());
        Assert.Equal(15f, range.GetLerp(0.5f));
        // GetLerp is not clamped: 10 + 2 × 10 = 30.
        Assert.Equal(30f, range.GetLerp(2f));
        Assert.Equal(0.5f, range.GetNormalizedValueInRange(15f));
        Assert.False(range.IsValueInRange(20.5f));
    }

    [Fact]
    public void RangedInt_ReachesBothEnds_WithAndWithoutGenerator()
    {
        var range = new RangedInt(3, 5);
        var generator = new System.Random(7);
        var seen = new HashSet<int>();
        var seenGenerated = new HashSet<int>();
        for (int i = 0; i < 300; i++)
        {
            seen.Add(range.GetRandomValue());
            seenGenerated.Add(range.GetRandomValue(generator));
        }
        // All three values appear, so the upper bound 5 is inclusive for both ways of drawing.
        Assert.Equal(new HashSet<int> { 3, 4, 5 }, seen);
        Assert.Equal(new HashSet<int> { 3, 4, 5 }, seenGenerated);
        Assert.True(range.IsValueInRange(5));
        Assert.False(range.IsValueInRange(6));
    }

    [Fact]
    public void RangedVectors_DrawInsideTheBox_AndLerp()
    {
        var box2 = new RangedVector2(new Vector2(0f, -1f), new Vector2(2f, 1f));
        var box3 = new RangedVector3(new Vector3(0f, 0f, 10f), new Vector3(1f, 2f, 20f));
        var generator = new System.Random(1);
        var draws2 = new List<Vector2>[] { new(), new() };
        var draws3 = new List<Vector3>[] { new(), new() };
        for (int i = 0; i < 100; i++)
        {
            draws2[0].Add(box2.GetRandomValue());
            draws2[1].Add(box2.GetRandomValue(generator));
            draws3[0].Add(box3.GetRandomValue());
            draws3[1].Add(box3.GetRandomValue(generator));
        }
        foreach (var d in draws2)
        {
            Assert.All(d, v => { Assert.InRange(v.x, 0f, 2f); Assert.InRange(v.y, -1f, 1f); });
            Spread(d.Select(v => v.x), 0f, 2f);
            Spread(d.Select(v => v.y), -1f, 1f);
        }
        foreach (var d in draws3)
        {
            Assert.All(d, v => { Assert.InRange(v.x, 0f, 1f); Assert.InRange(v.y, 0f, 2f); Assert.InRange(v.z, 10f, 20f); });
            Spread(d.Select(v => v.x), 0f, 1f);
            Spread(d.Select(v => v.y), 0f, 2f);
            Spread(d.Select(v => v.z), 10f, 20f);
        }
        Assert.Equal(new Vector2(2f, 2f), box2.GetRange());
        Assert.Equal(new Vector2(1f, 0f), box2.GetLerp(0.5f));
        Assert.Equal(new Vector3(1f, 2f, 10f), box3.GetRange());
        // min + 2 × range gives (0 + 2, 0 + 4, 10 + 20), again unclamped.
        Assert.Equal(new Vector3(2f, 4f, 30f), box3.GetLerp(2f));
    }

    [Fact]
    public void WeightedRandom_PicksByWeight_SeedIsRepeatable_AndLeavesGlobalSequence()
    {
        var light = new WeightedRandom.StringItem { m_itemId = "light", m_weight = 1f };
        var heavy = new WeightedRandom.StringItem { m_itemId = "heavy", m_weight = 3f };
        var items = new List<WeightedRandom.StringItem> { light, heavy };

        Random.InitState(42);
        int heavyCount = 0;
        for (int i = 0; i < 4000; i++) { if (items.GetRandomValue() == heavy) { heavyCount++; } }
        // With weights 1 and 3, heavy should win 3/4 of 4000 draws, about 3000, and the band
        // allows ±300.
        Assert.InRange(heavyCount, 2700, 3300);

        Random.InitState(5);
        float expectedNext = Random.value;
        Random.InitState(5);
        var first = items.GetRandomValue(1234);
        // The global value after the seeded pick equals the value drawn straight after
        // InitState(5), so the seeded pick does not advance the global sequence.
        Assert.Equal(expectedNext, Random.value);
        for (int i = 0; i < 20; i++) { Assert.Same(first, items.GetRandomValue(1234)); }

        light.m_weight = heavy.m_weight = 0f;
        // When every weight is zero, no item is picked and the result is null.
        Assert.Null(items.GetRandomValue());
    }
}
