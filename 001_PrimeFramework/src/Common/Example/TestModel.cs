using UniRx;
using System;
using PrimeFramework.Semantic;

namespace PrimeFramework.Common.Example
{
    /// <summary>
    /// Example record with reactive fields and one save validation.
    /// </summary>
    [Serializable]
    public class TestModel : ActiveRecord<TestModel>
    {
        public IntReactiveProperty  Hp    = new IntReactiveProperty();
        public BoolReactiveProperty Bool1 = new BoolReactiveProperty();
        public BoolReactiveProperty Bool2 = new BoolReactiveProperty();

        /// <summary>
        /// The rule passes only when Hp is exactly 5, so saving with any other Hp fails this
        /// validator.
        /// </summary>
        private readonly Validation<TestModel> _validation = new Validation<TestModel>
                                                             {
                                                                 new Validator<TestModel>
                                                                 {
                                                                     Key = "Hp", Validation = model => model.Hp.Value == 5
                                                                 }
                                                             };

        public TestModel()
        {
            // Registered in the constructor so every instance carries its validation before any
            // save.
            SaveValidations.Add(_validation);
        }
    }
}
