using System;

/// <summary>
/// Static event bus cho Projectile bounce/stop events.
/// - Với bounce thì check nó bounce bao nhiêu lần r mới biết
/// </summary>
public static class ProjectileEvents
{
    /// <summary>Bounce lần thứ N (bắt đầu từ 1)</summary>
    public static event Action<int> OnBounced;

    public static event Action OnStopped;

    /// <summary>
    /// Raising either event with no subscribers does nothing.
    /// </summary>
    public static void RaiseBounced(int newBounceCount) => OnBounced?.Invoke(newBounceCount);
    public static void RaiseStopped() => OnStopped?.Invoke();
}
