/*
 * Object categories for statistics parameters: location, skins, ability and autocomplete.
 */
namespace Statistics.Parameters {
    public enum EObjectType {
        Location,
        Skins,
        Ability,
        Autocomplete,
    }
}
