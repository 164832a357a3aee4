using System.Collections;
using UnityEngine;

namespace Cyvanix.Dornetro
{
    public partial class DornetroDocument
    {
        /// <summary>
        /// Builds one DornetroModel child per model of the document, in place of the previous ones,
        /// and puts the physics set-up on the new bones.
        /// </summary>
        IEnumerator Convert(Document document)
        {
            avatarDocument = document;
            context.CurrentDocument = document;
            if (defaultTexture == null)
            {
                defaultTexture = Color.white.ToTexture2D();
            }
            RemoveModels();

            foreach (var model in document.Models)
            {
                var child = new GameObject(model.Name);
                child.transform.SetParent(transform, false);
                var dornetroModel = child.AddComponent<DornetroModel>();
                dornetroModel.defaultShader = defaultShader;
                dornetroModel.unlitShader = unlitShader;
                dornetroModel.GammaValue = GammaValue;
                dornetroModel.UseMorphNormals = UseMorphNormals;
                dornetroModel.AutoInvisible = AutoInvisible;
                dornetroModel.AutoVisible = AutoVisible;
                dornetroModel.dornetroAnimation = dornetroAnimationForModel;
                models.Add(dornetroModel);

                foreach (var i in DornetroHelper.Pass(dornetroModel.Convert(document, model, defaultTexture)))
                {
                    yield return i;
                }
            }

            Physics._(i => i.Apply(gameObject));
        }
    }
}
