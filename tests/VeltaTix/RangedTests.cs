using System.Collections.Generic;
using UnityEngine;
using VeltaTix;
using Xunit;

public class RangedTests : SceneTest
{
    [Fact]
    public void RangedFloat_DrawsInRange_Maps_And_OrdersReversedBounds()
    {
        var range = new RangedFloat(20f, 10f);
        Assert.Equal(10f, range.m_min);
        Assert.Equal(20f, range.m_max);
        var generator = new System.Random(3);
        for (int i = 0; i < 200; i++)
        {
            Assert.True(range.IsValueInRange(range.GetRandomValue()));
            Assert.True(range.IsValueInRange(range.GetRandomValue(generator)));
        }
        Assert.Equal(10f, range.GetRange());
        Assert.Equal(15f, range.GetLerp(0.5f));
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
        for (int i = 0; i < 100; i++)
        {
            foreach (Vector2 v in new[] { box2.GetRandomValue(), box2.GetRandomValue(generator) })
            {
                Assert.InRange(v.x, 0f, 2f);
                Assert.InRange(v.y, -1f, 1f);
            }
            foreach (Vector3 v in new[] { box3.GetRandomValue(), box3.GetRandomValue(generator) })
            {
                Assert.InRange(v.x, 0f, 1f);
                Assert.InRange(v.y, 0f, 2f);
                Assert.InRange(v.z, 10f, 20f);
            }
        }
        Assert.Equal(new Vector2(2f, 2f), box2.GetRange());
        Assert.Equal(new Vector2(1f, 0f), box2.GetLerp(0.5f));
        Assert.Equal(new Vector3(1f, 2f, 10f), box3.GetRange());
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
        Assert.InRange(heavyCount, 2700, 3300);

        Random.InitState(5);
        float expectedNext = Random.value;
        Random.InitState(5);
        var first = items.GetRandomValue(1234);
        Assert.Equal(expectedNext, Random.value);
        for (int i = 0; i < 20; i++) { Assert.Same(first, items.GetRandomValue(1234)); }

        light.m_weight = heavy.m_weight = 0f;
        Assert.Null(items.GetRandomValue());
    }
}
