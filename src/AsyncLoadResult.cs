/// <summary>
/// A one-way cancel flag that load callbacks check before acting.
/// </summary>
public class AsyncLoadResult
{
    public bool cancelled { get; private set; }

    public void CancelLoading()
    {
        cancelled = true;
    }
}
