using System;

// Counts the iterations of a loop that should end by itself, and throws once it has run too many times.
public struct Unloop
{
    private readonly int maxIterations;
    private int iterations;

    public Unloop(int maxIterations)
    {
        this.maxIterations = maxIterations;
        iterations = 0;
    }

    public static Unloop operator ++(Unloop unloop)
    {
        unloop.iterations++;
        if (unloop.iterations > unloop.maxIterations)
            throw new InvalidOperationException($"Loop ran more than {unloop.maxIterations} times");
        return unloop;
    }
}
