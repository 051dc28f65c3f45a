// Stand-in for the engine's built-in components. Nothing is drawn and nothing collides: rendering
// and collider types hold the values the code sets; a dynamic Rigidbody2D falls under gravity and
// moves by its velocity each frame (Engine.Frame), and the host sends the collision messages.
using System;

namespace UnityEngine
{
    public sealed class Sprite : Object { }

    public class Material : Object { }

    public class Camera : Behaviour
    {
        public Color backgroundColor;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public bool flipX;
    }

    public class SkinnedMeshRenderer : Renderer { }

    public class Animator : Behaviour { }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play(bool withChildren = true) { isPlaying = true; }
        public void Stop(bool withChildren = true) { isPlaying = false; }
    }

    public enum RigidbodyType2D { Dynamic, Kinematic, Static }

    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        public static readonly Vector2 gravity = new Vector2(0f, -9.81f);

        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public Vector2 velocity;
        public float angularVelocity;
        public float mass = 1f;

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            // ForceMode2D.Force does nothing here; in the engine it adds force over time during
            // the physics step.
            if (mode == ForceMode2D.Impulse)
                velocity = velocity + force * (1f / mass);
        }

        /// <summary>
        /// Torque changes angularVelocity at once by mass, and Simulate never rotates the body. The
        /// engine applies torque against inertia during the step and turns the body.
        /// </summary>
        public void AddTorque(float torque) { angularVelocity += torque / mass; }

        internal void Simulate(float dt)
        {
            if (bodyType != RigidbodyType2D.Dynamic)
                return;
            velocity = velocity + gravity * dt;
            transform.position = transform.position + (Vector3)velocity * dt;
        }
    }

    public class Collider2D : Behaviour { }

    public class Collision2D
    {
        public Collision2D(Collider2D collider) { this.collider = collider; }

        public Collider2D collider { get; private set; }
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public class HingeJoint2D : Behaviour { }

    public class SphereCollider : Component { }

    public struct ClothSphereColliderPair
    {
        public SphereCollider first;

        public ClothSphereColliderPair(SphereCollider a) { first = a; }
    }

    public class Cloth : Component
    {
        public ClothSphereColliderPair[] sphereColliders = new ClothSphereColliderPair[0];

        public void ClearTransformMotion() { }
    }
}
