using System;
using UnityEngine;

/// <summary>Every test starts from an empty world, as a fresh scene would.</summary>
public abstract class EngineTestBase : IDisposable
{
    protected EngineTestBase()
    {
        Engine.EchoLog = false;
        Engine.Reset();
    }

    public void Dispose() { Engine.Reset(); }

    protected static void Frames(int count, float deltaTime = 1f / 30f)
    {
        for (int i = 0; i < count; i++) Engine.Step(deltaTime);
    }
}
