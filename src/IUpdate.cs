/// <summary>
/// 由 ThreadManager.AddUpdate 登记后每帧调用 Update
/// </summary>
public interface IUpdate
{
    void Update();
}
