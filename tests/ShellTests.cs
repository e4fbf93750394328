using UnityEngine;
using Xunit;
using static World;

public class ShellTests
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
