using UnityEngine;
using Xunit;
using static World;

public class AppTests
{
    [Fact]
    public void StartShowsHomeWithTheDigiId()
    {
        Start();
        Assert.True(Until(() => Active("/HomeCanvas")));
        Assert.True(Logged("DIGI_ID: 1"));
        Assert.Equal(1, Find("/ElabController").GetComponent<CElabController>().mDigiId);
    }
}
public class OpenTests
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
