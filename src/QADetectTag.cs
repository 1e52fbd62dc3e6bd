/*
 * Debug visual that scales a mesh each frame to the detection range of the chosen animatronic's
 * controller. The scale is flattened to zero height, so the mesh shows the range as a footprint.
 */
using UnityEngine;
public class QADetectTag : MonoBehaviour
{
    public GameObject instantiated_mesh;

    public QAAnimatronicType animatronicType;

    public enum QAAnimatronicType
    {
        SpringBonnie,
        Chica,
        PurpleBonnie
    }

    private void Update()
    {
		if (animatronicType == QAAnimatronicType.SpringBonnie)
		{
			// The range is doubled, so a DetectRange of 3 gives a scale of (6, 0, 6).
			instantiated_mesh.transform.localScale = new Vector3(1f, 0f, 1f) * SingletonMB<GameManager>.Instance.BonnieController.DetectRange * 2f;
			return;
		}
		if (animatronicType == QAAnimatronicType.Chica)
		{
			// Chica's range is DetectionRange times the darkness multiplier times the difficulty
			// factor. For example, 4 × 1.5 × 0.5 gives (3, 0, 3).
			instantiated_mesh.transform.localScale = SingletonMB<GameManager>.Instance.ChicaController.DetectionRange * SingletonMB<GameManager>.Instance.ChicaController.GetDarknessMultiplier(SingletonMB<GameManager>.Instance.ChicaController.DarknessRadiusMultipler) * SingletonMB<GameManager>.Instance.ChicaController.GetDifficultyDetectRange() * new Vector3(1f, 0f, 1f);
			return;
		}
		if (animatronicType == QAAnimatronicType.PurpleBonnie)
		{
			instantiated_mesh.transform.localScale = new Vector3(1f, 0f, 1f) * SingletonMB<GameManager>.Instance.PurpleBonnieController.DetectionRange;
		}
    }
}
