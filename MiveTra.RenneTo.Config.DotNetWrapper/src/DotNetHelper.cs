/*
 * Static helpers for crossing the native boundary. They turn a null-terminated native character
 * pointer into a .NET string and map validation states between the public ValidationState enum and
 * Library.IValidation.ValidationState in both directions.
 */
namespace MiveTra.RenneTo.Config.DotNetWrapper
{
    class DotNetHelper
    {
        public static unsafe string fromString(char* s)
        {
            // A null pointer yields null rather than an empty string; otherwise characters are
            // read up to the first null character.
            if (s == null)
            {
                return null;
            }
            return new string(s);
        }

        public static Library.IValidation.ValidationState ConvertValidationState(ValidationState validationState)
        {
            // Maps by name. Any value outside the four named states, such as an integer cast to
            // the enum, becomes NoState.
            switch (validationState)
            {
                case ValidationState.OkState:
                    return Library.IValidation.ValidationState.OkState;
                case ValidationState.WarningState:
                    return Library.IValidation.ValidationState.WarningState;
                case ValidationState.ErrorState:
                    return Library.IValidation.ValidationState.ErrorState;
                case ValidationState.NoState:
                    return Library.IValidation.ValidationState.NoState;
                default:
                    return Library.IValidation.ValidationState.NoState;
            }
        }

        /// <summary>
        /// Konvertiert ValidationState zu interner enum
        /// </summary>
        /// <param name="validationState"></param>
        /// <returns></returns>
        public static ValidationState ConvertValidationState(Library.IValidation.ValidationState validationState) 
        {
            // The same name-by-name mapping in reverse. Unknown native values also fall back to
            // NoState, so a round trip keeps all four named states.
            switch (validationState)
            {
                case Library.IValidation.ValidationState.OkState:
                    return ValidationState.OkState;
                case Library.IValidation.ValidationState.WarningState:
                    return ValidationState.WarningState;
                case Library.IValidation.ValidationState.ErrorState:
                    return ValidationState.ErrorState;
                case Library.IValidation.ValidationState.NoState:
                    return ValidationState.NoState;
                default:
                    return ValidationState.NoState;
            }
        }
    }
}
