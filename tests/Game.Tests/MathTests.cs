using UnityEngine;
using Xunit;

/// <summary>
/// The engine stand-in's math that the game's aiming and shooting rely on.
/// </summary>
public class MathTests
{
    [Fact]
    public void AimRotationPointsUpAlongTheDirectionAndRoundTripsItsZAngle()
    {
        // As CurrentPlayer.BodyAnimation turns the hands: the sprite's up axis follows the aim.
        var dir = new Vector2(-3f, 4f).normalized;
        var q = Quaternion.AngleAxis(Mathf.Atan2(dir.y, dir.x) * 57.29578f - 90, Vector3.forward);
        Vector2 up = q * Vector3.up;
        Assert.True(up == dir, up.ToString());

        var euler = Quaternion.Euler(0, 0, -30f).eulerAngles;
        Assert.Equal(330f, euler.z, 3);
        Assert.Equal(0f, euler.x, 3);
        Assert.Equal(0f, euler.y, 3);
        Assert.True(Quaternion.Euler(euler) * Vector3.right == Quaternion.AngleAxis(-30f, Vector3.forward) * Vector3.right);
    }

    [Fact]
    public void VectorHelpersMatchUnity()
    {
        Assert.Equal(90f, Vector2.SignedAngle(Vector2.right, Vector2.up), 3);
        Assert.Equal(-90f, Vector2.SignedAngle(Vector2.right, Vector2.down), 3);
        Assert.Equal(5f, Vector2.Distance(Vector2.zero, new Vector3(3f, 4f, 9f)), 5);
        Assert.True(Vector2.ClampMagnitude(new Vector2(3f, 4f), 1f) == new Vector2(0.6f, 0.8f));
        Assert.Equal("(1.5, -2.0)", new Vector2(1.5f, -2f).ToString());
    }

    [Fact]
    public void LayerMasksAreBuiltFromTheProjectLayerNames()
    {
        var mask = (LayerMask)LayerMask.GetMask("Team1", "Walls");
        Assert.Equal((1 << LayerMask.NameToLayer("Team1")) | (1 << LayerMask.NameToLayer("Walls")), mask.value);
        Assert.Equal(-1, LayerMask.NameToLayer("NoSuchLayer"));
    }
}
