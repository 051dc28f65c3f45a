using System;
using UnityEngine;

/// <summary>
/// The side walls that keep the ball on the play field.
/// </summary>
public class Walls : MonoBehaviour
{
    [Serializable]
    public class EditorReferences
    {
        public GameObject leftWall = default;
        public GameObject rightWall = default;
    }

    [SerializeField] public EditorReferences references = new EditorReferences();

    public void EnableWalls(bool left, bool right)
    {
        references.leftWall.SetActive(left);
        references.rightWall.SetActive(right);
    }
}
