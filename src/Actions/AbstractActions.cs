using System;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;

using GVM.StateModule;
using GVM.Blocks;
using GVM.Views;
using GVM.Compiler;
using GVM.Instructions;

namespace GVM.Actions
{
	/// <summary>
	/// TraceExceptionsThread es una clase que ejecuta un segmento de codigo dado en un thread independiente
	/// capturando todas las excepciones que se produzcan. De esta forma se manejan las excepciones generadas
	/// por las simulaciones evitando que la interfaz quede bloqueada o se cierre la aplicacion.
	/// 
	/// Esta clase sera utilizada por las acciones que deban ejecutar codigo asociado a la maquina virtual,
	/// y por lo tanto podrian arrojar excepciones, para asegurarse que siempre se muestre la interfaz de la
	/// aplicacion para seguir explorando el estado de la maquina virtual.
	/// </summary>
	public class TraceExceptionsThread
	{
		private Thread thread;

		public TraceExceptionsThread(string name, ThreadStart code)
		{
			// The lambda wraps the user code so any exception it throws is caught inside the new
			// thread instead of ending the process.
			thread = new Thread(() => TryCode(code));
			thread.Name = name;
		}

		public void Start()
		{
			thread.Start();
		}

		private void TryCode(ThreadStart code)
		{
			try
			{
				code();
			}
			catch (Exception e)
			{
				// Exceptions here are only traced, never rethrown or shown, so a failing
				// background run leaves the interface usable and reports nothing to the user.
				Trace.WriteLine("["+DateTime.Now+"] ("+Thread.CurrentThread.Name+") " + e.ToString());
				Trace.Flush();
			}
		}
	}

	/// <summary>
	/// 
	/// Una UserAction es una acción definida por el usuario o la aplicación que genera una entrada/elemento en un menú o un ToolBar.
	/// Este elemento del menú esta asociado al código a ejecutar cuando se presiona el elemento, y a la imagen a mostrar en el menú o toolbar.
	/// 
	/// Se agregó la propiedad CanExec que indica el estado de habilitación del elemento asociado al menú/toolbar.
	/// Asi mismo se utiliza en Exec() un bloque try/catch para evitar errores en tiempo de ejecución del usuario.
	/// 
	/// </summary>
	public interface UserAction
	{
		void Exec();
		
		Image Image { get; }
		bool CanExec { get; }
		
	}

	public abstract class AbstractAction : UserAction
	{
		public void Exec()
		{
			try
			{
				// CanExec is checked again here because a menu item may stay clickable after the
				// machine state changed since it was last enabled.
				if (!CanExec) 
				{
					return;
				}
				DoExec();
			}
			catch (Exception e)
			{
				// Any failure, including one raised by CanExec itself, is logged and shown in a
				// message box rather than propagated to the Windows Forms event loop.
				Trace.WriteLine("["+DateTime.Now+"] " + e.ToString());
				Trace.Flush();
				MessageBox.Show("Fallo interno del programa. La acción no ha podido completarse\r\n\r\n" + e.ToString());
			}
		}

		public static void Command_Click(object sender, EventArgs e)
		{
			// The action is looked up through the item's Tag; a sender that is not a ToolStripItem
			// makes the cast yield null and throws, while a Tag holding no UserAction is ignored.
			UserAction action = (sender as ToolStripItem).Tag as UserAction;
			if (action != null) action.Exec();
		}

		/// <summary>
		/// Es el código a ejecutar cuando se hace click en el botón asociado del menú o la barra de herramientas
		/// </summary>
		abstract protected void DoExec();

		/// <summary>
		/// Es la imagen a utilizar para desplegar en el menú/barra de herramientas
		/// </summary>
		abstract public Image Image { get; }

		/// <summary>
		/// Indica si la acción está habilitada y disponible para ser ejecutada
		/// </summary>
		abstract public bool CanExec { get; }
	}

	#region /// Acciones del panel principal
	/// <summary>
	/// StepAction es la acción que realiza una única instrucción y luego se detiene.
	/// Existe solo si actualmente está ejecutando con la maquina virtual
	/// </summary>
	class StepAction : AbstractAction
	{
		private VirtualMachine vm;

		public StepAction(VirtualMachine vm)
		{
			this.vm = vm;
		}

		override protected void DoExec()
		{
			vm.Step();
		}

		override public Image Image { get { return GVM.Properties.Resources.Step; } }

		/// <summary>
		/// Stepping is refused while a run is in progress so two threads never advance the machine
		/// at once.
		/// </summary>
		override public bool CanExec { get { return !vm.Finished && !vm.Running; } }
	}

	/// <summary>
	/// PauseAction es la acción que detiene la ejecución de la máquina virtual cuando esté en ejecución (run)
	/// Existe solo si actualmente está ejecutando.
	/// </summary>
	class PauseAction : AbstractAction
	{
		private VirtualMachine vm;

		public PauseAction(VirtualMachine vm)
		{
			this.vm = vm;
		}

		override protected void DoExec()
		{
			vm.Pause();
		}

		override public Image Image { get { return GVM.Properties.Resources.Pause; } }

		override public bool CanExec { get { return vm.Running; } }
	}

	/// <summary>
	/// RunAction es la acción que comienza la ejecución de la máquina virtual en el estado actual
	/// y avanza instrucción por instrucción hasta que el programa finalice.
	/// Existe solo si actualmente está ejecutando
	/// </summary>
	class RunAction : AbstractAction
	{
		private VirtualMachine vm;

		public RunAction(VirtualMachine vm)
		{
			this.vm = vm;
		}

		override protected void DoExec()
		{
			// Run goes on its own thread so the interface stays responsive and PauseAction can be
			// clicked while it runs.
			TraceExceptionsThread t = new TraceExceptionsThread("RunUserAction", () => vm.Run());
			t.Start();
		}

		override public bool CanExec { get { return !vm.Finished && !vm.Running; } }

		override public Image Image { get { return GVM.Properties.Resources.Run; } }		
	}

	/// <summary>
	/// RewindAction es la acción que permite retroceder a la instrucción anterior de un programa.
	/// </summary>
	class RewindAction : AbstractAction
	{
		private VirtualMachine vm;

		public RewindAction(VirtualMachine vm)
		{
			this.vm = vm;
		}

		override protected void DoExec()
		{
			vm.Rewind();
		}

		/// <summary>
		/// Rewind is blocked while running, since rewinding would race with the thread advancing
		/// the machine.
		/// </summary>
		override public bool CanExec { get { return vm.CanRewind && !vm.Running; } }		

		override public Image Image { get { return GVM.Properties.Resources.Rewind; } }		
	}

	class RewindAllAction : AbstractAction
	{
		private VirtualMachine vm;

		public RewindAllAction(VirtualMachine vm)
		{
			this.vm = vm;
		}

		override protected void DoExec()
		{
			vm.RewindAll();
		}

		override public bool CanExec { get { return vm.CanRewind && !vm.Running; } }		

		override public Image Image { get { return GVM.Properties.Resources.RewindAll; } }		
	}

	/// <summary>
	/// ResetAction es la acción que permite regresar a la instrucción cero (estado inicial) de un programa.
	/// </summary>
	class ResetAction : AbstractAction
	{
		private VirtualMachine vm;

		public ResetAction(VirtualMachine vm)
		{
			this.vm = vm;
		}

		override protected void DoExec()
		{
			vm.Reset();
		}

		override public Image Image { get { return GVM.Properties.Resources.Stop; } }	

		/// <summary>
		/// Reset is allowed even when the machine has finished; only an active run blocks it.
		/// </summary>
		override public bool CanExec { get { return !vm.Running; } }	
	}

	/// <summary>
	/// GoToStateChange es la acción que permite regresar o avanzar instrucción por instrucción (con rewind o run segun corresponda) 
	/// a un cambio de estado en particular que se pasa por parámetro en el constructor.
	/// </summary>
	public class GoToStateChange : AbstractAction
	{
		private StateChange change;
		private PauseCondition isCurrentStateChange;
		private VirtualMachine vm;

		public GoToStateChange(VirtualMachine vm) : this(vm, null)
		{
		}

		public GoToStateChange(VirtualMachine vm, StateChange change)
		{
			this.vm = vm;
			this.change = change;
			// The method is bound to a delegate once so RunTo and RewindTo get the same condition
			// instance on every execution.
			isCurrentStateChange = IsCurrentStateChange;
		}

		override protected void DoExec()
		{
			// A finished machine can only go back, so it always rewinds; otherwise the direction
			// follows whether the target index is before the current one. Change must be set
			// before executing or this throws.
			if (vm.Finished || Change.Index < vm.Current.Index)
			{
				vm.RewindTo(isCurrentStateChange);
			}
			else
			{
				// Unlike RunAction, this runs on the calling thread, so the interface waits until
				// the target change is reached.
				vm.RunTo(isCurrentStateChange);
			}

		}

		override public bool CanExec { get { return !vm.Running; } }

		private bool IsCurrentStateChange(VirtualMachine vm, int executed)
		{
			// The match is by reference, so only the exact StateChange object stops the run, not
			// an equal one.
			return vm.Current == Change;
		}

		public StateChange Change { get { return change; } set { change = value; } }

		override public Image Image { get { return GVM.Properties.Resources.RewindTo; } }
	}

	public class RewindToBlockCreation : GoToStateChange
	{
		public RewindToBlockCreation(VirtualMachine vm) : base(vm)
		{
		}

		override public Image Image { get { return GVM.Properties.Resources.BlockCreation; } }

		public RewindToBlockCreation(VirtualMachine vm, Block block) : base(vm)
		{
			Block = block;
		}

		public Block Block
		{
			set
			{
				// Setting a block retargets the action to the state change that created it; a null
				// block throws here.
				Change = value.CreatedBy;
			}
		}

	} 

	abstract class InstructionAction : AbstractAction
	{
		protected PauseCondition isInstruction;
		protected VirtualMachine vm;
		private Instruction instr;

		public InstructionAction(VirtualMachine vm) : this(vm, null)
		{
		}

		public InstructionAction(VirtualMachine vm, Instruction instr)
		{
			this.vm = vm;
			this.instr = instr;
			isInstruction = IsInstruction;
		}

		private bool IsInstruction(VirtualMachine vm, int executed)
		{
			// The condition is false before anything has executed, so running to the current
			// instruction moves on to its next occurrence instead of stopping at once.
			if (executed == 0)
			{
				return false;
			}
			else
			{
				return vm.Current.Instruction == Instruction;
			}
		}

		public Instruction Instruction { get { return instr; } set { instr = value; } }
	}

	/// <summary>
	/// RunToInstruction es la acción que comienza la ejecución de la máquina virtual en el estado actual
	/// y avanza instrucción por instrucción hasta que el programa finalice o pase por la instrucción seleccionada.
	/// </summary>
	class RunToInstruction : InstructionAction
	{
		public RunToInstruction(VirtualMachine vm, Instruction instr) : base(vm, instr)
		{
		}

		public RunToInstruction(VirtualMachine vm) : base(vm)
		{
		}

		override protected void DoExec()
		{
			TraceExceptionsThread t = new TraceExceptionsThread("RunToInstructionUserAction", () => vm.RunTo(isInstruction));
			t.Start();
		}

		override public bool CanExec { get { return !vm.Finished && !vm.Running; } }

		override public Image Image { get { return GVM.Properties.Resources.RunTo; } }
	}

	/// <summary>
	/// RewindToInstruction es la acción que permite retroceser instrucción por instrucción a un estado anterior
	/// de la simulación de la máquina virtual hasta llegar a la instrucción seleccionada pir el parámetro del constructor o la asignada en la propiedad instr.
	/// </summary>
	class RewindToInstruction : InstructionAction
	{
		public RewindToInstruction(VirtualMachine vm, Instruction instr) : base(vm, instr)
		{
		}

		public RewindToInstruction(VirtualMachine vm) : base(vm)
		{
		}

		override protected void DoExec()
		{
			vm.RewindTo(isInstruction);
		}

		/// <summary>
		/// Rewinding needs a state past index 0 unless the program has finished.
		/// </summary>
		override public bool CanExec { get { return (vm.Finished || vm.Current.Index > 0) && !vm.Running; } }

		override public Image Image { get { return GVM.Properties.Resources.RewindTo; } }
	}

	/// <summary>
	/// ExecuteProcedure es la acción que permite avanzar instrucción por instrucción hasta la próxima instrucción 'Ret' del procedimiento
	/// en el cual se encuentre detenida la ejecución de la máquina virtual. Que implicará llegar hasta el retorno inclusive.
	/// </summary>
	class ExecuteProcedure : AbstractAction
	{
		protected PauseCondition retExecuted;
		private VirtualMachine vm;
		private Function functionToExit;
		private int bpToExit;

		public ExecuteProcedure(VirtualMachine vm)
		{
			this.vm = vm;
			retExecuted = RetExecuted;
		}

		override protected void DoExec()
		{
			TraceExceptionsThread t = new TraceExceptionsThread("ExecuteProcedureUserAction", () =>
				{
					// The function and BP are captured on the worker thread just before running, so
					// RetExecuted compares against the activation current when the run starts.
					functionToExit = vm.Current.Instruction.Function;
					bpToExit = vm.State.BP;
					vm.RunTo(retExecuted);
				});
			t.Start();			
		}

		/// <summary>
		/// A function whose first instruction is at address 0 is treated as the entry code, which
		/// has no procedure to leave or caller to return to.
		/// </summary>
		override public bool CanExec { get { return !vm.Running && !vm.Finished && vm.Current.Instruction.Function.FirstInstruction.Address > 0; } }

		private bool RetExecuted(VirtualMachine vm, int executed)
		{
			// Only the Ret run with the captured BP stops the run; returns from nested calls,
			// recursive ones included, are passed over.
			return (vm.LastExecuted.Instruction is Ret) && (vm.LastExecuted.Instruction.Function == functionToExit)
				&& vm.LastExecuted.BP == bpToExit;
		}

		override public Image Image { get { return GVM.Properties.Resources.ExitProc; } }
	}

	/// <summary>
	/// RewindToCall es la acción que permite realizar un rewind instrucción por instruccón hasta el comienzo del
	/// llamado a procedimiento (call) que generó la invocación al procedimiento siendo ejecutado en el estado actual.
	/// </summary>
	class RewindToCall : AbstractAction
	{
		protected PauseCondition isCall;
		private VirtualMachine vm;
		private Function functionToCall;
		private int bpToCall;

		public RewindToCall(VirtualMachine vm)
		{
			this.vm = vm;
			isCall = CallIsCurrent;
		}

		override protected void DoExec()
		{
			// The target is recorded before rewinding because the current instruction changes on
			// each step back.
			functionToCall = vm.Current.Instruction.Function;
			bpToCall = vm.State.BP;
			vm.RewindTo(isCall);
		}

		override public bool CanExec { get { return !vm.Running && !vm.Finished && vm.Current.Instruction.Function.FirstInstruction.Address > 0; } }

		private bool CallIsCurrent(VirtualMachine vm, int executed)
		{
			Call c = vm.Current.Instruction as Call;
			if (c == null) return false;
			// Stops on the Call that made the activation current when the rewind began: the one
			// whose new BP, below the 4 bytes of saved BP and return address, is the captured BP.
			return c.TargetFunction == functionToCall && vm.State.SP - 4 == bpToCall;
		}

		public override Image Image { get { return GVM.Properties.Resources.ToCall; } }
	}
	#endregion
}
