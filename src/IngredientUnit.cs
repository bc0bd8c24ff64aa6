/// <summary>
/// Unit of a TPFlags amount; no code reads its values.
/// </summary>
public enum IngredientUnit {
}
