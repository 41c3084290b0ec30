/// <summary>
/// A state of the game; PoolGameController calls the current one every frame.
/// </summary>
public interface IGameObjectState
{
    void Update();
    void FixedUpdate();
    void LateUpdate();
}
