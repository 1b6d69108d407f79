/*
 * Database holding one TestModel, which other code reaches through
 * Database<TestDatabase>.Instance.
 */
using PrimeFramework.Semantic;
using PrimeFramework.Utilities.Attribute;
using UnityEngine;

namespace PrimeFramework.Common.Example
{
    public class TestDatabase : Database<TestDatabase>
    {
        [SerializeField] [ReadOnlyField] public TestModel TestModel = new TestModel();
    }
}
