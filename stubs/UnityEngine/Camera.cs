// Stand-in for Unity's UnityEngine.Camera (Unity is not here): a perspective camera filling the Screen, with the
// real projection maths for the members the scripts call; it draws nothing.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private const float Near = 0.3f;
        private const float Far = 1000f;

        /// <summary>The first enabled camera on an active object.</summary>
        public static Camera main
        {
            get { return EngineHost.FindAll<Camera>().Find(c => c.isActiveAndEnabled); }
        }

        /// <summary>Vertical field of view in degrees.</summary>
        public float fieldOfView { get; set; } = 60f;

        public float aspect
        {
            get { return (float)Screen.width / Screen.height; }
        }

        public RenderTexture targetTexture { get; set; }

        /// <summary>World to camera space, where the camera looks down -z.</summary>
        public Matrix4x4 worldToCameraMatrix
        {
            get
            {
                Matrix4x4 m = transform.worldToLocalMatrix;
                m.m20 = -m.m20;
                m.m21 = -m.m21;
                m.m22 = -m.m22;
                m.m23 = -m.m23;
                return m;
            }
        }

        /// <summary>Camera space to clip space, in the OpenGL convention (depth -1 to 1).</summary>
        public Matrix4x4 projectionMatrix
        {
            get
            {
                float f = 1f / Mathf.Tan(0.5f * fieldOfView * Mathf.Deg2Rad);
                return new Matrix4x4 { m00 = f / aspect, m11 = f, m22 = (Far + Near) / (Near - Far), m23 = 2f * Far * Near / (Near - Far), m32 = -1f };
            }
        }

        /// <summary>Pixels from the bottom left; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector3 ndc = projectionMatrix.MultiplyPoint(c);
            return new Vector3((ndc.x + 1f) * 0.5f * Screen.width, (ndc.y + 1f) * 0.5f * Screen.height, -c.z);
        }

        /// <summary>The point at distance position.z in front of the camera, under that pixel.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return worldToCameraMatrix.inverse.MultiplyPoint3x4(ViewDirection(position) * position.z);
        }

        /// <summary>The ray from the near plane through that pixel.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            Matrix4x4 cameraToWorld = worldToCameraMatrix.inverse;
            Vector3 d = ViewDirection(position);
            return new Ray(cameraToWorld.MultiplyPoint3x4(d * Near), cameraToWorld.MultiplyVector(d));
        }

        /// <summary>Nothing is drawn, so no cubemap is rendered.</summary>
        public bool RenderToCubemap(Cubemap cubemap)
        {
            return false;
        }

        /// <summary>Camera-space vector through that pixel, 1 deep.</summary>
        private Vector3 ViewDirection(Vector3 position)
        {
            float t = Mathf.Tan(0.5f * fieldOfView * Mathf.Deg2Rad);
            float x = (2f * position.x / Screen.width - 1f) * t * aspect;
            float y = (2f * position.y / Screen.height - 1f) * t;
            return new Vector3(x, y, -1f);
        }
    }
}
