using System;
using System.Windows.Forms;
using System.Collections;


namespace TalvaTia {
	/// <summary>
	/// Runs calls on the control's thread. Each Invoke queues one call, and the ControlInvoke it
	/// triggers takes the oldest, so every queued call runs exactly once.
	/// </summary>
	public class ControlInvoker 
	{
	  Control control;
	  Queue argumentInvokeList = new Queue();

	  public ControlInvoker(Control control) 
	  {
		this.control = control;
	  }

      private class MethodCall 
      {
        public MethodCallInvoker invoker;
        public object[] arguments;
      
		public MethodCall(MethodCallInvoker invoker, object[] arguments )
        {
            this.invoker   = invoker;
            this.arguments = arguments;
        }
     }

    public void Invoke(MethodCallInvoker invoker, params object[] arguments) 
	{
       
		lock (argumentInvokeList)
			argumentInvokeList.Enqueue(new MethodCall(invoker, arguments));
       
				// this is where we go cross-thread. We call this event inside the container
		// thread, thus guaranteeing serialization of GUI calls
		control.Invoke(new EventHandler(ControlInvoke));
    }
	
    void ControlInvoke(object sender, EventArgs e) 
	{
		MethodCall call;
		lock (argumentInvokeList)
			call = (MethodCall)argumentInvokeList.Dequeue();
		call.invoker(call.arguments);
	}
    }

		
}
