using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// The engine stand-in's behaviour that the game relies on: coroutine waits, Instantiate's copy, a
/// destroyed object equal to null, scene loads keeping DontDestroyOnLoad objects, and Physics2D rays.
/// </summary>
[Collection("Engine")]
public class EngineTests
{
    public class Runner : MonoBehaviour
    {
        public readonly List<string> Log = new List<string>();

        public IEnumerator Waits(string file)
        {
            Log.Add("start");
            yield return null;
            Log.Add("frame " + Time.frameCount);
            yield return new WaitForSeconds(0.5f);
            Log.Add("after 0.5s");
            yield return Nested();
            var www = new WWW("file://" + file);
            yield return www;
            Log.Add("www " + www.text);
        }

        IEnumerator Nested()
        {
            yield return new WaitForEndOfFrame();
            Log.Add("nested");
        }
    }

    public class Card : MonoBehaviour
    {
        public Transform Part;
        public List<Transform> Parts;
        public Card Self;
        public Transform Outside;
        public int Count = 1;
        int _awakes;

        void Awake() { _awakes++; }
        public int Awakes { get { return _awakes; } }
    }

    [Fact]
    public void CoroutineWaitsForFramesTimeNestedRoutinesAndWww()
    {
        Engine.Reset();
        string file = Path.Combine(Path.GetTempPath(), "enginetests_www.txt");
        File.WriteAllText(file, "hello");
        var runner = new GameObject("Runner").AddComponent<Runner>();

        runner.StartCoroutine(runner.Waits(file));
        Assert.Equal(new[] { "start" }, runner.Log);
        Engine.Frame();
        Assert.Equal("frame 1", runner.Log[1]);
        Engine.RunFor(0.4f);
        Assert.Equal(2, runner.Log.Count);
        Assert.True(Engine.RunUntil(() => runner.Log.Count == 5, 1f));
        Assert.Equal(new[] { "start", "frame 1", "after 0.5s", "nested", "www hello" }, runner.Log);
        Assert.InRange(Time.time, 0.5f, 0.6f);
    }

    [Fact]
    public void InstantiateCopiesFieldsAndPointsInnerReferencesIntoTheCopy()
    {
        Engine.Reset();
        var outside = new GameObject("Outside").transform;
        var prefab = Engine.Prefab("Card");
        var card = prefab.AddComponent<Card>();
        var part = new GameObject("Part");
        part.transform.SetParent(prefab.transform);
        card.Part = part.transform;
        card.Parts = new List<Transform> { part.transform, outside };
        card.Self = card;
        card.Outside = outside;
        card.Count = 5;
        Assert.Null(UnityEngine.Object.FindObjectOfType<Card>());

        var copy = UnityEngine.Object.Instantiate(card, outside);

        Assert.Equal("Card(Clone)", copy.name);
        Assert.Same(outside, copy.transform.parent);
        Assert.Same(copy.transform, copy.Part.parent);
        Assert.NotSame(card.Part, copy.Part);
        Assert.Same(copy.Part, copy.Parts[0]);
        Assert.Same(outside, copy.Parts[1]);
        Assert.Same(copy, copy.Self);
        Assert.Same(outside, copy.Outside);
        Assert.Equal(5, copy.Count);
        Assert.Equal(1, copy.Awakes);
        Assert.Equal(0, card.Awakes);
        Assert.Same(copy, UnityEngine.Object.FindObjectOfType<Card>());
    }

    [Fact]
    public void DestroyedObjectEqualsNullAfterTheFrame()
    {
        Engine.Reset();
        var go = new GameObject("Doomed");
        var runner = go.AddComponent<Runner>();
        UnityEngine.Object.Destroy(go);
        Assert.False(go == null);
        Engine.Frame();
        Assert.True(go == null);
        Assert.True(runner == null);
        Assert.False(runner);
        UnityEngine.Object.Destroy(new GameObject("Later"), 1f);
        Engine.RunFor(0.5f);
        Assert.NotNull(GameObject.Find("Later"));
        Engine.RunFor(0.6f);
        Assert.Null(GameObject.Find("Later"));
    }

    [Fact]
    public void SceneLoadDestroysTheSceneButKeepsDontDestroyOnLoad()
    {
        Engine.Reset();
        Engine.RegisterScene(90, "First", () => new GameObject("FirstObject"));
        Engine.RegisterScene(91, "Second", () => new GameObject("SecondObject"));
        var loaded = new List<string>();
        UnityEngine.Events.UnityAction<Scene, LoadSceneMode> onLoaded = (s, m) => loaded.Add(s.name);
        SceneManager.sceneLoaded += onLoaded;
        try
        {
            SceneManager.LoadScene(90);
            Engine.Frame();
            var kept = new GameObject("Kept");
            UnityEngine.Object.DontDestroyOnLoad(kept);
            var first = GameObject.Find("FirstObject");

            SceneManager.LoadScene("Second");
            Assert.Equal(90, SceneManager.GetActiveScene().buildIndex);
            Engine.Frame();

            Assert.Equal(91, SceneManager.GetActiveScene().buildIndex);
            Assert.True(first == null);
            Assert.False(kept == null);
            Assert.NotNull(GameObject.Find("SecondObject"));
            Assert.Equal(new[] { "First", "Second" }, loaded);
        }
        finally { SceneManager.sceneLoaded -= onLoaded; }
    }

    [Fact]
    public void RaycastAndOverlapCircleMeetTheSceneColliders()
    {
        Engine.Reset();
        var wall = new GameObject("Wall");
        wall.transform.position = new Vector3(5, 0);
        wall.AddComponent<BoxCollider2D>().size = new Vector2(2, 2);
        var ball = new GameObject("Ball");
        ball.layer = 9;
        ball.transform.position = new Vector3(0, 5);
        ball.AddComponent<CircleCollider2D>().radius = 1;

        var hit = Physics2D.Raycast(Vector2.zero, Vector2.right, 100, ~0);
        Assert.True(hit);
        Assert.Same(wall.transform, hit.transform);
        Assert.Equal(4f, hit.distance, 3);
        Assert.Equal(4f, hit.point.x, 3);
        Assert.False(Physics2D.Raycast(Vector2.zero, Vector2.right, 3, ~0));
        Assert.False(Physics2D.Raycast(Vector2.zero, Vector2.up, 100, 1 << 8));
        Assert.Equal(4f, Physics2D.Raycast(Vector2.zero, Vector2.up, 100, 1 << 9).point.y, 3);
        Assert.Same(ball.GetComponent<CircleCollider2D>(), Physics2D.OverlapCircle(new Vector2(0, 3.6f), 0.5f));
        Assert.Null(Physics2D.OverlapCircle(new Vector2(0, 3.4f), 0.5f));
        ball.SetActive(false);
        Assert.Null(Physics2D.OverlapCircle(new Vector2(0, 3.6f), 0.5f));
    }
}
