/*
 * Lets a click or tap on a body part switch the camera setting of an AspectCameraController. Each
 * time the document updates, and once at Start, the old sensors are removed and an invisible
 * trigger sphere is parented to the bone named by each camera setting. Clicks with enough clicks
 * or taps cast a ray from the controller's camera. The nearest sensor this panel owns selects its
 * setting, and a miss goes back to the first setting. Owner lets several panels share one document
 * and clear or hit only their own sensors.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using System.Linq;

namespace Cyvanix.Dornetro
{
    public class CameraTouchSensorPanel : MonoBehaviour, IPointerClickHandler
    {
        public DornetroDocument Document;
        public AspectCameraController AspectCameraController;
        public float MaximumDistance = 100;
        public string SensorLayer = "UI";
        public int ClickCount = 2;

        public bool UseClickCountCorrection = true;
        public bool SwitchFirstSettingIfCurrentSettingIsClicked = true;
        public bool SensorMeshVisible;

        private int sensorLayerIndex;

        private void Start()
        {
            // The layer index must be known before InjectSensors, because each new sensor is put
            // on that layer.
            Document.DocumentUpdated += InjectSensors;
            sensorLayerIndex = LayerMask.NameToLayer(SensorLayer);

            InjectSensors();
        }

        void OnDestroy()
        {
            // Removing the handler stops a destroyed panel from being called when the document
            // changes.
            Document.DocumentUpdated -= InjectSensors;
        }

        public void ClearSensors()
        {
            if (Document == null)
                return;
            // Only sensors this panel made are removed.
            foreach (var i in Document.transform.GetComponentsInChildren<AvatarBodyPartSensor>())
                if (i.Owner == this)
                    Destroy(i.gameObject);
        }

        private void InjectSensors()
        {
            if (Document == null)
                return;
            ClearSensors();

            if (AspectCameraController == null || AspectCameraController.Settings == null)
                return;

            var transforms = Document.GetComponentsInChildren<Transform>();

            // A setting needs a bone name and a radius above zero to get a sensor.
            foreach (var setting in AspectCameraController.Settings.Where(s => s.SensorBone != null && s.SensorRadius > 0))
            {
                Func<Transform, bool> selector = i => i.name == setting.SensorBone;
                var bone = transforms.FirstOrDefault(selector);
                // A bone the current avatar lacks gets no sensor either.
                if (bone == null)
                    continue;

                // Unity's sphere primitive already has a MeshRenderer and a SphereCollider, which
                // the lines below adjust.
                var sensor = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                DornetroHelper.Apply<MeshRenderer>(sensor, i => i.enabled = SensorMeshVisible);
                sensor.name = setting.Name;
                sensor.layer = sensorLayerIndex;
                // As a child of the bone, the sensor follows the bone as the avatar moves.
                sensor.transform.parent = bone;
                sensor.transform.localPosition = Vector3.zero;
                sensor.transform.localRotation = Quaternion.identity;
                sensor.transform.localScale = Vector3.one;

                var avatarBodyPartSensor = sensor.AddComponent<AvatarBodyPartSensor>();
                avatarBodyPartSensor.Owner = this;
                avatarBodyPartSensor.Setting = setting;
                Action<SphereCollider> modifier = (collider) =>
                {
                    collider.center = setting.SensorCenter;
                    collider.radius = setting.SensorRadius;
                    collider.isTrigger = true;
                };

                DornetroHelper.Apply<SphereCollider>(sensor, modifier);
            }
        }

        public void React(Vector2 screenPoint)
        {
            // Detect builds its ray from the controller's camera, so nothing happens without one.
            if (Document == null || AspectCameraController == null || AspectCameraController.GetComponent<UnityEngine.Camera>() == null)
                return;

            RaycastHit hit;
            if (Detect(screenPoint, out hit))
            {
                DornetroHelper.Apply<AvatarBodyPartSensor>(hit.collider, i =>
                {
                    // Clicking the part whose setting is already active returns to the first
                    // setting when this option is set.
                    if (SwitchFirstSettingIfCurrentSettingIsClicked && (AspectCameraController.LastSetting == i.Setting))
                        AspectCameraController.SwitchToFirstSetting();
                    else
                        AspectCameraController.Switch(i.Setting);
                });
            }
            else
            {
                AspectCameraController.SwitchToFirstSetting();
            }
        }

        public bool Detect(Vector2 screenPoint, out RaycastHit hit)
        {
            var cameraRay = RectTransformUtility.ScreenPointToRay(AspectCameraController.GetComponent<UnityEngine.Camera>(), screenPoint);
            // The mask limits the ray to the sensor layer, and MaximumDistance limits its length.
            var hits = Physics.RaycastAll(cameraRay, MaximumDistance, 1 << sensorLayerIndex);

            bool detected = false;
            float minimumDistance = Mathf.Infinity;
            hit = new RaycastHit();

            // RaycastAll returns hits in no set order, so the loop keeps the closest one that
            // belongs to this panel.
            foreach (var i in hits)
            {
                if (i.distance < minimumDistance)
                {
                    var sensor = i.collider.GetComponent<AvatarBodyPartSensor>();
                    if ((sensor != null) && (sensor.Owner == this))
                    {
                        minimumDistance = i.distance;
                        hit = i;
                        detected = true;
                    }
                }
            }

            return detected;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // With ClickCount 2, a single click is ignored and a double click or double tap
            // reacts.
            if (GetClickCount(eventData) >= ClickCount)
                React(eventData.position);
        }

        private int GetClickCount(PointerEventData eventData)
        {
            // On touch screens the tap count can exceed the event's click count, so the larger one
            // is used.
            return UseClickCountCorrection ? Mathf.Max(eventData.clickCount, TapCount) : eventData.clickCount;
        }

        static private int TapCount
        {
            get
            {
                var tapCount = 0;
                // With several fingers down, the highest tap count among them is used.
                for (int i = 0; i < Input.touchCount; i++)
                    tapCount = Mathf.Max(tapCount, Input.GetTouch(i).tapCount);
                return tapCount;
            }
        }
    }
}
