/*
 * Checks the utility extension methods, the ShadowFloat and TimeNumber types, and deEngine's child
 * list working with GameObjectPool. Everything runs in one scenario started by name through
 * Isolated.Run and is judged only by observable results.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The utilities' public calls.
public class UtilityTests
{
    [Fact]
    public void UtilitiesDoWhatTheirCommentsSay() => Isolated.Run(typeof(UtilityTests), nameof(Utilities));

    static void Utilities()
    {
        // GetValue falls back to the given default only for a missing key.
        var dict = new Dictionary<string, object> { { "a", 3 } };
        Assert.Equal(3, dict.GetValue("a", 0));
        Assert.Equal(7, dict.GetValue("b", 7));
        Assert.True("true".boolParse());
        // Only the lowercase "true" parses as true.
        Assert.False("True".boolParse());
        Assert.Equal(new Vector2(1.5f, 2f), "(1.5,2)".ToVector2());
        // A vector pointing along +y gives 90 degrees. 180 degrees gives a direction whose x is
        // -1.
        Assert.Equal(90f, new Vector3(0, 1, 0).ToAngle(), 3);
        Assert.Equal(-1f, 180f.ToDirection().x, 3);

        var parent = new GameObject("parent");
        for (int i = 0; i < 4; i++)
        {
            new GameObject("c" + i).transform.parent = parent.transform;
        }
        // Children from index 2 on are deactivated, and the first two stay active.
        parent.DeactiveChildren(2);
        Assert.True(parent.GetChild(1).activeSelf);
        Assert.False(parent.GetChild(2).activeSelf);
        Assert.Equal("c3", parent.SearchInChildren("c3").name);
        Assert.Null(parent.SearchInChildren("c9"));
        // DestroyChildren(1) keeps only the first child, c0.
        parent.DestroyChildren(1);
        Assert.Equal(1, parent.transform.childCount);
        Assert.Equal("c0", parent.GetChild(0).name);

        // A new ShadowFloat counts as initial. A change clears that, and Reset returns cur to 5.
        var shadow = new ShadowFloat(5);
        Assert.True(shadow.isInit);
        shadow += 2;
        Assert.False(shadow.isInit);
        Assert.True(shadow > 6);
        shadow.Reset();
        Assert.Equal(5f, shadow.cur);

        // TimeNumber's == tells whether the last change passed the number, ends excluded.
        var time = new TimeNumber(1);
        // With no change made yet, nothing was passed.
        Assert.False(time == 1f);
        // Moving from 1 to 3 passes 2 but not the end value 3. Moving back from 3 to 0 passes 1.5.
        time += 2;
        Assert.True(time == 2f);
        Assert.False(time == 3f);
        time -= 3;
        Assert.True(time == 1.5f);
        Assert.True(time != 3f);

        // deEngine: clearing detaches every entity, which returns its object to the pool.
        var engine = new GameObject("engine").AddComponent<deEngine>();
        var prefab = new GameObject("entity").AddComponent<Attack>().gameObject;
        var entity = GameObjectPool.Instantiate<Attack>(prefab, null, Vector3.zero);
        entity.game = engine;
        engine.AddChild(entity);
        engine.ClearChild();
        Assert.Null(entity.game);
        Assert.False(entity.gameObject.activeSelf);
        // Cleared entities leave the list, so the pooled object, taken and added again, returns once.
        entity = GameObjectPool.Instantiate<Attack>(prefab, null, Vector3.zero);
        entity.game = engine;
        engine.AddChild(entity);
        engine.ClearChild();
        // Two instantiations after the clear give distinct objects, so the pool held the entity
        // only once.
        Assert.NotSame(GameObjectPool.Instantiate<Attack>(prefab, null, Vector3.zero), GameObjectPool.Instantiate<Attack>(prefab, null, Vector3.zero));
    }
}
