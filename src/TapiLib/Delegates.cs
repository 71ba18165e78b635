/*
 * Telephony event handler signatures, each in the sender-plus-arguments form.
 */
namespace TapiLib
{
	public delegate void CallStateEventHandler(object sender, CallStateEventArgs e);
	public delegate void PhoneCallEventHandler(object sender, PhoneCallEventArgs e);
	public delegate void RingEventHandler(object sender, RingEventArgs e);
}
