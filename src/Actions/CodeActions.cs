using System.Drawing;
using System.Windows.Forms;
using GVM.Blocks;
using GVM.Views;
using GVM.StateModule;
using GVM.Instructions;
using GVM.Properties;

namespace GVM.Actions
{
	/// <summary>
	/// ActionOnSelectedInstruction es la acción que permite ejecutar una acción particular sobre la instrucción seleccionada en el código
	/// del programa simulado.
	/// </summary>
	class ActionOnSelectedInstruction : AbstractAction
	{
		private CodeView codeView;
		private InstructionAction command;
		private VirtualMachine vm;

		public ActionOnSelectedInstruction(VirtualMachine vm, CodeView codeView, InstructionAction command)
		{
			this.vm = vm;
			this.codeView = codeView;
			this.command = command;
		}

		override protected void DoExec()
		{
			// The selection is read at click time, so the command acts on whatever instruction is
			// selected then, not when the menu was built.
			command.Instruction = codeView.SelectedInstruction;
			command.Exec();
		}

		override public bool CanExec
		{
			get
			{
				// With no selection the inner command is never asked, because its conditions would
				// be evaluated against a null instruction.
				if (codeView.SelectedInstruction == null) return false;
				// Assigning the selection before asking lets the inner command judge availability
				// for that instruction; this getter therefore changes the shared command's target.
				command.Instruction = codeView.SelectedInstruction;
				return command.CanExec;
			}
		}

		public override Image Image { get { return command.Image; } }
	}

	/// <summary>
	/// SelectIP es la acción que permite ubicar en el código la instruccón siendo ejecutada en este momento, y seleccionarla. Es decir
	/// posicionar el código en la instrucción que se está ejecutando y seleccionarla.
	/// </summary>
	class SelectIP : AbstractAction
	{
		private CodeView codeView;
		private VirtualMachine vm;

		public SelectIP(VirtualMachine vm, CodeView codeView)
		{
			this.vm = vm;
			this.codeView = codeView;
		}

		override protected void DoExec()
		{
			codeView.SelectedInstruction = vm.Current.Instruction;
		}

		public override Image Image { get { return GVM.Properties.Resources.SelectIP; } }

		/// <summary>
		/// The current instruction is only located while the machine is neither finished nor
		/// running.
		/// </summary>
		override public bool CanExec { get { return !vm.Finished && !vm.Running; } }
	}

	/// <summary>
	/// SelectInstruction es la acción que permite seleccionar la instrucción pasada como parámetro en el constructor en el código.
	/// </summary>
	class SelectInstruction : AbstractAction
	{
		private Instruction instr;
		private CodeView codeView;
		private VirtualMachine vm;
  
		public SelectInstruction(VirtualMachine vm, CodeView codeView) : this(vm, codeView, null)
		{
		}

		public SelectInstruction(VirtualMachine vm, CodeView codeView, Instruction instr)
		{
			this.vm = vm;
			this.codeView = codeView;
			this.instr = instr;
		}

		override protected void DoExec()
		{
			// A null instruction is passed straight to the view when none was set.
			codeView.SelectedInstruction = Instruction;
		}

		public override Image Image { get { return GVM.Properties.Resources.Select; } }

		override public bool CanExec { get { return !vm.Running; } }

		public Instruction Instruction { get { return instr; } set { instr = value; } }
	}
}
