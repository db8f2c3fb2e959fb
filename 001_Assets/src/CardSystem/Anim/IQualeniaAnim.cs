using UnityEngine;

// A step of the board's animation queue: started once, ticked each frame until it has ended.
public interface IQualeniaAnim
{
    void Start();
    void Tick();
    void End();
    void CreateDebug(GameObject o);
    bool IsEnded { get; }
}
