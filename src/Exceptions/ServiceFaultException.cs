/*
 * Turns any exception into a WCF typed fault. Each Throw copies the exception's message and stack
 * trace into a serializable detail object and throws a FaultException carrying it, so neither
 * method returns normally despite its return type.
 */
using System;
using System.Runtime.Serialization;
using System.ServiceModel;


namespace Infrastructure.Exceptions
{
	[DataContract]
	public class ServiceFaultException
	{
		[DataMember]
		public string Information;


        [DataMember] 
		public string TraceResult;

		public static ServiceFaultException Throw(Exception e)
		{
			var serviceFaultException = new ServiceFaultException()
			{
				Information = e.Message,
				TraceResult = e.StackTrace,
			};

			// The reason puts the exception type name and the message on separate lines, for
			// example "System.ArgumentException\r\nRequirement Violation".
			var reason = String.Format("{0}\r\n{1}", e.GetType().ToString(), e.Message);
			throw new FaultException<ServiceFaultException>(serviceFaultException, reason);
		}
		public static ServiceFaultException Throw(Exception e, string additionalMessage)
		{
			var serviceFaultException = new ServiceFaultException()
			{
				Information = e.Message,
				TraceResult = e.StackTrace,
			};

			var reason = String.Format("{0}\r\n{1}\r\n{2}", e.GetType().ToString(), e.Message, additionalMessage);
			throw new FaultException<ServiceFaultException>(serviceFaultException, reason);
		}
	}
}
