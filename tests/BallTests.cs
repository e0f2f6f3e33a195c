using UnityEngine;
using Xunit;

/// <summary>
/// A bowled ball's flight and bounces (BallTrajectory) and a ball hitting the stumps, set up as Fielder and
/// SceneGameplay do.
/// </summary>
public class BallTests
{
    /// <summary>A delivery's trajectory as Fielder.InitialiseTrajectory sets it up, bowled at 30 m/s.</summary>
    private static BallTrajectory Bowled(Vector3 release, Vector3 pitch, float bounceAngle)
    {
        BallTrajectory trajectory = new GameObject("Trajectory").AddComponent<BallTrajectory>();
        trajectory.StartPosition = release;
        trajectory.TargetPosition = pitch;
        trajectory.Velocity = 30f;
        trajectory.Gravity = -Physics.gravity.y;
        trajectory.BallRadius = 0.035f;
        trajectory.Restitution = 0.5f;
        trajectory.FirstBounceAngle = bounceAngle;
        trajectory.CurveStrength = 0f;
        trajectory.RollDeceleration = -8f;
        trajectory.MaxBounces = 10;
        trajectory.Generate();
        return trajectory;
    }

    [Fact]
    public void BowledBallPitchesThenBouncesLowerAlongItsTurnedLineUntilItRolls()
    {
        TestGame.Setup();
        BallTrajectory trajectory = Bowled(new Vector3(0f, 2f, -8f), new Vector3(0f, 0f, 6f), 10f);

        // It leaves the hand and pitches at the target, raised by the ball's radius, at its ground speed.
        Assert.True(trajectory.GetPositionAt(0f) == new Vector3(0f, 2f, -8f));
        Assert.Equal(14f / 30f, trajectory.GetFirstBounceTime(), 4);
        Assert.True(trajectory.GetPositionAt(trajectory.GetFirstBounceTime()) == new Vector3(0f, 0.035f, 6f));

        // The first bounce turns it by the bounce angle, later ones keep that line and the ground speed, and each
        // leaves the ground at Restitution times the vertical speed it landed with.
        BallTrajectory.Parabola flight = trajectory.Parabolas[0];
        float landing = flight.InitialVelocity - trajectory.Gravity * flight.Duration;
        for (int bounce = 1; bounce < 3; bounce++)
        {
            BallTrajectory.Parabola parabola = trajectory.Parabolas[bounce];
            Vector3 line = parabola.TargetPos - parabola.OriginPos;
            Assert.Equal(10f, System.MathF.Atan2(line.x, line.z) * 180f / System.MathF.PI, 3);
            Assert.Equal(30f, new Vector2(line.x, line.z).magnitude / parabola.Duration, 3);
            Assert.Equal(-0.5f * landing, parabola.InitialVelocity, 4);
            landing = parabola.InitialVelocity - trajectory.Gravity * parabola.Duration;
        }

        // Then it rolls to a stop on the ground.
        Assert.True(trajectory.GetPositionAt(trajectory.Duration) == trajectory.RollingSegment.TargetPos);
        Assert.Equal(0.035f, trajectory.RollingSegment.TargetPos.y, 4);
    }

    [Fact]
    public void BallBowledAtTheStumpsHitsThemAndOneWideOfThemDoesNot()
    {
        TestGame.Setup();
        Stumps stumps = new GameObject("Stumps").AddComponent<Stumps>();
        stumps.transform.position = new Vector3(0f, 0f, 10.06f);
        stumps.Bounds = new GameObject("Bounds").transform;
        stumps.Bounds.SetParent(stumps.transform, false);
        stumps.Bounds.localPosition = new Vector3(0f, 0.355f, 0f);
        stumps.Bounds.localScale = new Vector3(0.23f, 0.71f, 0.05f);
        GameObject ballObject = new GameObject("Ball");
        ballObject.AddComponent<MeshRenderer>();
        ballObject.AddComponent<TrailRenderer>();
        Ball ball = ballObject.AddComponent<Ball>();

        foreach ((float x, bool hits) in new[] { (0f, true), (0.5f, false) })
        {
            BallTrajectory trajectory = Bowled(new Vector3(x, 2.2f, -8f), new Vector3(x, 0f, 6f), 0f);
            Assert.Equal(hits, stumps.TestTrajectoryIntersection(trajectory));

            // StateDelivery_Update: the ball moves a frame, then StumpsCollisionTest.
            ball.Bowl(trajectory);
            bool collides = false;
            while (ball.CurrentTrajectory != null && !collides)
            {
                EngineHost.RunFrame(TestGame.FrameTime);
                ball.CustomUpdate();
                collides = stumps.TestBallCollision(ball);
            }
            Assert.Equal(hits, collides);
        }
    }
}
