using UnityEngine;
using Xunit;
using static World;

public class LoadTests
{
    [Fact]
    public void OpenModelLoadsTheParts()
    {
        OpenModel();
        var heart = Find("/ARObject").transform.GetChild(0);
        Assert.Equal(5, heart.childCount);
        Assert.False(Active("/MsgBoxCanvas"));
    }
}
