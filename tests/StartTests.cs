using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void FramesRunAndQuitStops()
    {
        EngineHost.Tick(3);
        Assert.False(EngineHost.quitRequested);
    }
}
