/// <summary>
/// 可启动的任务（ThreadRuner.Task 返回）
/// </summary>
public interface ITask
{
    void Start();

    /// <summary>action 已执行完（抛出异常也算）</summary>
    bool IsDone { get; }
}
