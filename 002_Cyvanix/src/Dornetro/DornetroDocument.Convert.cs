using System.Collections;
using UnityEngine;

namespace Cyvanix.Dornetro
{
    public partial class DornetroDocument
    {
        int conversions;

        /// <summary>
        /// Converts each model of the document into a DornetroModel child, reusing in order the
        /// children of the previous document (DornetroModel.Convert replaces their mesh, materials
        /// and bones), then moves the physics set-up onto the new bones.
        /// </summary>
        IEnumerator Convert(Document document)
        {
            avatarDocument = document;
            context.CurrentDocument = document;
            if (defaultTexture == null)
            {
                defaultTexture = Color.white.ToTexture2D();
            }
            while (models.Count > document.Models.Count)
            {
                Unload(models[models.Count - 1].gameObject);
                models.RemoveAt(models.Count - 1);
            }

            for (var i = 0; i < document.Models.Count; i++)
            {
                if (i == models.Count)
                {
                    var child = new GameObject();
                    child.transform.SetParent(transform, false);
                    models.Add(child.AddComponent<DornetroModel>());
                }
                var model = document.Models[i];
                var dornetroModel = models[i];
                dornetroModel.name = model.Name;
                dornetroModel.defaultShader = defaultShader;
                dornetroModel.unlitShader = unlitShader;
                dornetroModel.GammaValue = GammaValue;
                dornetroModel.UseMorphNormals = UseMorphNormals;
                dornetroModel.AutoInvisible = AutoInvisible;
                dornetroModel.AutoVisible = AutoVisible;
                dornetroModel.dornetroAnimation = dornetroAnimationForModel;

                foreach (var step in DornetroHelper.Pass(dornetroModel.Convert(document, model, defaultTexture)))
                {
                    yield return step;
                }
            }

            if (Physics != null)
            {
                // The set-up of the previous bones goes with them at the end of this frame; the new
                // one is made on the new bones after it, by the latest of overlapping conversions only.
                var conversion = ++conversions;
                gameObject.RemovePhysics();
                yield return null;
                if (conversion == conversions)
                    Physics.Apply(gameObject);
            }
        }
    }
}
