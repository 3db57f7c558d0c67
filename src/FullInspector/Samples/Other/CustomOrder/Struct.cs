/*
 * Shows field ordering inside a struct: the inspector lists fields by InspectorOrder value, not by
 * declaration order.
 */
namespace FullInspector.Samples.Other.CustomOrder {
    public struct Struct {

        [ShowInInspector]
        [InspectorComment("Structs/classes also get their own order groups")]
        [InspectorHidePrimary]
        [InspectorOrder(0)]
        int __inspectorComment;

        /// <summary>
        /// Shown after One, even though it is declared first.
        /// </summary>
        [InspectorOrder(2)]
        public int Two;

        [InspectorOrder(1)]
        public int One;
    }
}
