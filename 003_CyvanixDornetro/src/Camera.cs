namespace Cyvanix.Dornetro
{
    /// <summary>
    /// A viewpoint of the scene: Transform places it, looking at Target with Up upwards.
    /// </summary>
    public class Camera : SceneElement
    {
        public RefVector3 Target { get; set; }
        public RefVector3 Up { get; set; }

        public Camera()
        {
            Target = Vector3Helper.Zero;
            Up = Vector3Helper.Up;
        }

        /// <summary>
        /// In front of an avatar some 20 units tall, looking at its chest.
        /// </summary>
        public static Camera CreateDefault()
        {
            var camera = new Camera { Name = "Default Camera", Target = new UnityEngine.Vector3(0, 12, 0) };
            camera.Transform.Position = new UnityEngine.Vector3(0, 12, 40);
            return camera;
        }
    }

    public class Light : SceneElement
    {
    }

    /// <summary>
    /// A file carried inside a document.
    /// </summary>
    public class Embedded : Element
    {
    }
}
