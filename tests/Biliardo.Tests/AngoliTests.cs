/*
 * Checks GetSignedAngle from identity: 30° about down reads −30, 270° about up reads −90 rather
 * than 270, and a look toward (2.5, 0, 11.375) reads atan(2.5 / 11.375) ≈ 12.4°.
 */
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class AngoliTests
{
    [Fact]
    public void GetSignedAngleGivesTheSignedYawOfTheCommentExamples()
    {
        Assert.Equal(-30f, PoolGameController.GetSignedAngle(Quaternion.identity, Quaternion.AngleAxis(30f, Vector3.down), Vector3.up), 3);
        Assert.Equal(-90f, PoolGameController.GetSignedAngle(Quaternion.identity, Quaternion.AngleAxis(270f, Vector3.up), Vector3.up), 3);
        Quaternion verso = Quaternion.LookRotation(new Vector3(2.5f, 0f, 11.375f));
        Assert.Equal(12.4f, PoolGameController.GetSignedAngle(Quaternion.identity, verso, Vector3.up), 1);
    }
}
