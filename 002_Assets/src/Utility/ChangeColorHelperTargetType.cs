/// <summary>
/// What a color change is applied to: a light, a material, or TextMeshPro text.
/// </summary>
public enum ChangeColorHelperTargetType
{
    Light,
    Material,
    TextMeshPro
}
