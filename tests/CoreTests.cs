/*
 * Unit tests for the general helpers. They cover argument checks, configuration lookups, creating
 * a service client from its configured endpoint, building service faults, and round-tripping data
 * contracts. They also cover converting database nulls, building data tables, console output, and
 * string reduction and Base64. The configuration and endpoint tests read the values of the
 * configuration the tests run with.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.ServiceModel;
using Infrastructure.Configuration;
using Infrastructure.Exceptions;
using Infrastructure.Extensions;
using Infrastructure.HelperClasses;
using Xunit;

namespace Infrastructure.Tests
{
    /// <summary>
    /// Minimal service contract, so that the client factory has a proxy type to build.
    /// </summary>
    [ServiceContract]
    public interface ITestService
    {
        [OperationContract]
        string Echo(string value);
    }

    public class TestServiceProxy : ClientBase<ITestService>, ITestService
    {
        /// <summary>
        /// Passes the endpoint configuration name to ClientBase, which takes address and binding
        /// from configuration.
        /// </summary>
        public TestServiceProxy(string endpointConfigurationName) : base(endpointConfigurationName) { }

        public string Echo(string value) { return Channel.Echo(value); }
    }

    public class CoreTests
    {
        [Fact]
        public void Requirements_NameTheViolatedParameter()
        {
            CodeRequirements.RequiresRequestNotNull(new object());
            // Each helper reports its own parameter name, req or resp, in the exception's
            // ParamName.
            Assert.Equal("req", Assert.Throws<ArgumentException>(() => CodeRequirements.RequiresRequestNotNull(null)).ParamName);
            Assert.Equal("resp", Assert.Throws<ArgumentException>(() => CodeRequirements.RequiresResponseNotNull(null)).ParamName);
            // The plain Requires call throws an ArgumentException whose ParamName is null.
            Assert.Null(Assert.Throws<ArgumentException>(() => CodeRequirements.Requires(false)).ParamName);
            // A length of 3 lies within the range 2 to 3, so no exception is thrown.
            CodeRequirements.RequiresObligatoryStringWithLength("abc", 2, 3, "code");
            // Empty strings are refused by the overload that takes one length.
            Assert.Equal("code", Assert.Throws<ArgumentException>(() => CodeRequirements.RequiresObligatoryStringWithLength("", 3, "code")).ParamName);
            // A length of 4 exceeds the maximum of 3, and the given name "code" is reported.
            Assert.Equal("code", Assert.Throws<ArgumentException>(() => CodeRequirements.RequiresObligatoryStringWithLength("abcd", 2, 3, "code")).ParamName);
        }

        [Fact]
        public void Configuration_ReadsAppSettingsAndConnectionStrings()
        {
            Assert.Equal("Hello", "Greeting".ToAppSettingValue());
            Assert.Equal("Data Source=localhost;Initial Catalog=Main", "Main".ToConnectionString());
        }

        [Fact]
        public void ServiceClientFactory_CreatesProxyWithConfiguredEndpoint()
        {
            using (var proxy = ServiceClientFactory.Create<TestServiceProxy>())
            {
                // Compares the proxy's address with the one configured for its endpoint.
                Assert.Equal(new Uri("http://localhost:8731/test"), proxy.Endpoint.Address.Uri);
            }
        }

        [Fact]
        public void ServiceFault_ThrowsFaultWithInformationTraceAndReason()
        {
            Exception error;
            // Throwing and catching gives the exception a non-null StackTrace, which an exception
            // that was never thrown would not have.
            try { throw new InvalidOperationException("boom"); } catch (Exception e) { error = e; }

            var fault = Assert.Throws<FaultException<ServiceFaultException>>(() => ServiceFaultException.Throw(error));
            Assert.Equal("boom", fault.Detail.Information);
            Assert.Equal(error.StackTrace, fault.Detail.TraceResult);
            // The reason is the exception's full type name and its message joined by CRLF.
            Assert.Equal("System.InvalidOperationException\r\nboom", fault.Reason.ToString());

            fault = Assert.Throws<FaultException<ServiceFaultException>>(() => ServiceFaultException.Throw(error, "more"));
            // Extra text is added to the reason after one more CRLF.
            Assert.Equal("System.InvalidOperationException\r\nboom\r\nmore", fault.Reason.ToString());
        }

        [Fact]
        public void DataContracts_CarryTokenAndStatus()
        {
            // Serializing and reading back shows that Extension and Status are carried as data
            // members.
            var response = RoundTrip(new DataContractResponseExtension { Extension = new ResponseExtension { Token = "out" }, Status = ResponseStatus.Fail });
            Assert.Equal("out", response.Extension.Token);
            Assert.Equal(ResponseStatus.Fail, response.Status);
            Assert.Equal("in", RoundTrip(new DataContractRequestExtension { Extension = new RequestExtension { Token = "in" } }).Extension.Token);
        }

        private static T RoundTrip<T>(T value)
        {
            // A serializer for the static type T, so the object read back has the same contract.
            var serializer = new DataContractSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                // Rewinding is needed because WriteObject leaves the position at the end, where
                // ReadObject would find nothing.
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }

        [Fact]
        public void DatabaseValues_BecomeDefaultOrEmpty()
        {
            Assert.Equal(5, ObjectUtil.ToValueOrDefault<int>(5));
            // DBNull becomes default(int), 0, and null stays null for a reference type.
            Assert.Equal(0, ObjectUtil.ToValueOrDefault<int>(DBNull.Value));
            Assert.Null(ObjectUtil.ToValueOrDefault<string>(null));
            Assert.Equal("x", StringUtil.ToValueOrEmpty("x"));
            // The literal text null, in any of the letter cases tested, counts as empty, as do
            // null and DBNull.
            Assert.Equal("", StringUtil.ToValueOrEmpty("null"));
            Assert.Equal("", StringUtil.ToValueOrEmpty((string)null));
            Assert.Equal("", StringUtil.ToValueOrEmpty((object)DBNull.Value));
            Assert.Equal("", StringUtil.ToValueOrEmpty((object)"NULL"));
            Assert.Equal("x", StringUtil.ToValueOrEmpty((object)"x"));
            // Any other object becomes its text, so 42 becomes "42".
            Assert.Equal("42", StringUtil.ToValueOrEmpty((object)42));
        }

        public class Person
        {
            public string Name { get; set; }
            public int Age { get; set; }
        }

        [Fact]
        public void DataTables_MakeColumnsFromPropertiesAndRowsThroughMapper()
        {
            // The mapper fills a row's columns from a Person. Create supplies the columns, typed
            // from the properties, since Age comes out as int.
            Action<Person, System.Data.DataRow> mapper = (p, row) => { row["Name"] = p.Name; row["Age"] = p.Age; };

            // The list overload adds one row per item, in list order, so row 1 is the second
            // person.
            var table = DataTableHelper.Create("people", new List<Person> { new Person { Name = "Ana", Age = 30 }, new Person { Name = "Rui", Age = 41 } }, mapper);
            Assert.Equal("people", table.TableName);
            Assert.Equal(typeof(int), table.Columns["Age"].DataType);
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal("Rui", table.Rows[1]["Name"]);

            // Given a single object, the overload makes a table with exactly one row.
            table = DataTableHelper.Create("person", new Person { Name = "Ana", Age = 30 }, mapper);
            Assert.Equal(1, table.Rows.Count);
            Assert.Equal(30, table.Rows[0]["Age"]);
        }

        [Fact]
        public void ConsoleLogger_WritesFormattedLines()
        {
            // Console output is redirected into a StringWriter for capture. It is restored in
            // finally so that a failure doesn't leave other tests writing into it.
            var original = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                ConsoleLogger.Print("plain {0}", 1);
                ConsoleLogger.AlertPrint("alert {0}", 2);
                ConsoleLogger.ErrorPrint("error {0}", 3);
                ConsoleLogger.SuccessPrint("success {0}", 4);
            }
            finally { Console.SetOut(original); }

            // Each print writes one line, so splitting on NewLine gives four lines plus an empty
            // element after the last line break.
            Assert.Equal(new[] { "plain 1", "alert 2", "error 3", "success 4", "" }, output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None));
        }

        [Fact]
        public void StringHelpers_ReduceCheckNumbersAndConvertBase64()
        {
            // Only letters and digits are kept, with their case: "a-b 1_C!" keeps a, b, 1 and C.
            Assert.Equal("ab1C", Reduce.ReduceString("a-b 1_C!"));
            // A limit of 2 cuts "ab1C" to "ab". A limit of 0 means no limit.
            Assert.Equal("ab", Reduce.ReduceString("a-b 1_C!", 2));
            Assert.Equal("ab1C", Reduce.ReduceString("a-b 1_C!", 0));
            // A leading minus sign is accepted, but a letter among the digits is not.
            Assert.True(StringHelper.IsNumber("-42"));
            Assert.False(StringHelper.IsNumber("4x2"));
            Assert.Equal("AQL/", new byte[] { 1, 2, 255 }.ToBase64String());
            Assert.Equal(new byte[] { 1, 2, 255 }, "AQL/".FromBase64String());
        }
    }
}
