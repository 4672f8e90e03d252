// Stand-in for Unity's Camera: an orthographic camera record; ScreenToWorldPoint maps screen pixels through its position and size.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unitsPerPixel = 2f * orthographicSize / Screen.height;
            Vector3 camera = transform.position;
            return new Vector3(
                camera.x + (position.x - Screen.width * 0.5f) * unitsPerPixel,
                camera.y + (position.y - Screen.height * 0.5f) * unitsPerPixel,
                camera.z + position.z);
        }
    }
}
