/// <summary>
/// 可启动的任务（ThreadRuner.Task 返回）
/// </summary>
public interface ITask
{
    void Start();
}
