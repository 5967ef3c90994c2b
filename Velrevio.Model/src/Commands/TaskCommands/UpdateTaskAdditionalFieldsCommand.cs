/*
 * Sets, adds and removes named custom fields on a task, with an undo that restores a snapshot.
 * BuildCommandArgs copies the given TaskField list into serializable entries. When forced, it also
 * adds delete entries for every existing field whose name is absent from that list. Execute
 * matches entries to task fields by name for updates and by id for deletes. BuildUndoCommandArgs
 * snapshots all of the task's current fields, and ExecuteUndo writes that snapshot back and
 * deletes any field whose name the snapshot lacks. Redo reuses the original arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velrevio.Model.Data;
using Velrevio.Model.Commands.TaskCommands.CommandArgsModels;
using System.Runtime.Serialization;

namespace Velrevio.Model.Commands.TaskCommands
{
	[DataContract]
	public class UpdateTaskAdditionalFieldsCommandArgs : VelrevioCommandArgs
	{
		[DataMember]
		public Guid TaskId { get; set; }
		[DataMember]
		public List<CommandArgsTaskField> Fields { get; set; }
	}

	[DataContract]
	public class UpdateTaskAdditionalFieldsUndoCommandArgs : VelrevioCommandUndoArgs
	{
		[DataMember]
		public Guid TaskId { get; set; }
		[DataMember]
		public List<CommandArgsTaskField> Fields { get; set; }
	}

	public class UpdateTaskAdditionalFieldsCommand : VelrevioCommand<UpdateTaskAdditionalFieldsCommandArgs,UpdateTaskAdditionalFieldsUndoCommandArgs>
	{
		
		/// <summary>
		/// The task must exist, because Single throws otherwise. Every given field becomes an entry
		/// with ShouldBeDeleted set to false.
		/// </summary>
		public UpdateTaskAdditionalFieldsCommandArgs BuildCommandArgs(
			IObjectContext context,
			Guid userId,
			Guid taskId,
			List<TaskField> fields,
			bool forceDeleteOldFields)
		{
            var task = context.GetRepository<Task>().Single(t => t.Id.Equals(taskId));

			var args = new UpdateTaskAdditionalFieldsCommandArgs();

			args.UserId = userId;
			args.TaskId = taskId;

            args.Fields = new List<CommandArgsTaskField>();
            
            fields.Do(f => args.Fields.Add( new CommandArgsTaskField
            {
                Id = f.Id,
                Name = f.Name,
                Type = f.Type,
                Value = f.Value,
				AllowHtml = f.AllowHtml,
                ShowOnCard = f.ShowOnCard,
				ShouldBeDeleted = false
			}));

			// Names are compared with string.Equals, so the match is case-sensitive. If the task
			// has A and B and the list holds A and C, the entries are A, C and a delete entry for
			// B.
			if (forceDeleteOldFields)
			{
				task.Fields.Do(f =>
				{
					if(fields.Where(af => af.Name.Equals(f.Name)).Count() == 0)
					{
						args.Fields.Add(new CommandArgsTaskField
						{
							Id = f.Id,
							Name = f.Name,
							Type = f.Type,
							Value = f.Value,
							ShowOnCard = f.ShowOnCard,
							ShouldBeDeleted = true,
                            AllowHtml = f.AllowHtml
						});
					}
				});                
			}
			
			return args;
		}

		public override UpdateTaskAdditionalFieldsUndoCommandArgs BuildUndoCommandArgs(IObjectContext context, UpdateTaskAdditionalFieldsCommandArgs args)
		{
			var undoArgs = new UpdateTaskAdditionalFieldsUndoCommandArgs();

			undoArgs.UserId = args.UserId;            
			undoArgs.TaskId = args.TaskId;

            undoArgs.Fields = new List<CommandArgsTaskField>();
			
			// A missing task yields an empty snapshot rather than an error.
			var task = context.GetRepository<Task>().Find(t => t.Id.Equals(args.TaskId)).FirstOrDefault();

			if (task == null)
				return undoArgs;

            task.Fields.Do(f => undoArgs.Fields.Add( new CommandArgsTaskField
             {
                 Id = f.Id,
                 Name = f.Name,
                 Type = f.Type,
                 Value = f.Value,
                 ShowOnCard = f.ShowOnCard,
                 AllowHtml = f.AllowHtml
            }));

			return undoArgs;
		}

        public override UpdateTaskAdditionalFieldsCommandArgs BuildRedoCommandArgs(IObjectContext context, UpdateTaskAdditionalFieldsCommandArgs oldArgs, UpdateTaskAdditionalFieldsUndoCommandArgs undoArgs)
        {
            return oldArgs;
        }
        
		/// <summary>
		/// Does nothing if the task is gone.
		/// </summary>
		public override void Execute(IObjectContext context, UpdateTaskAdditionalFieldsCommandArgs args)
		{
			var task = context.GetRepository<Task>().Find(t => t.Id.Equals(args.TaskId)).FirstOrDefault();

			if (task == null)
				return;

            args.Fields.Do(f =>
            {
                if (f.ShouldBeDeleted)
                {
					// A delete entry needs a field with that exact id on the task, and the field
					// is removed from both the task's collection and the repository.
					var toBeRemoved = task.Fields.Single(tf => tf.Id.Equals(f.Id));

					task.Fields.Remove(toBeRemoved);
					context.GetRepository<TaskField>().Delete(toBeRemoved);
				}
                else
                {
					// An update finds its field by name. A new field keeps the id from the entry,
					// and a null value is stored as an empty string in both branches.
					var currentField = task.Field(f.Name);

					if (currentField == null)
					{
						currentField = new TaskField();
						currentField.Id = f.Id;
						currentField.Name = f.Name;
						currentField.TaskId = args.TaskId;
						currentField.Type = f.Type;
						currentField.Value = f.Value == null ? string.Empty : f.Value;
                        currentField.ShowOnCard = f.ShowOnCard;
                        currentField.AllowHtml = f.AllowHtml;

						task.Fields.Add(currentField);
						context.GetRepository<TaskField>().Add(currentField);
					}
                    else
                    {
                        currentField.Value = f.Value == null ? string.Empty : f.Value;
                        currentField.Type = f.Type;
                        currentField.ShowOnCard = f.ShowOnCard;
                        currentField.AllowHtml = f.AllowHtml;
					}
				}
            });

		}

		/// <summary>
		/// Snapshot values are written back as they are, with no null-to-empty conversion.
		/// </summary>
		public override void ExecuteUndo(IObjectContext context, UpdateTaskAdditionalFieldsUndoCommandArgs undoArgs)
		{
			var task = context.GetRepository<Task>().Find(t => t.Id.Equals(undoArgs.TaskId)).SingleOrDefault();

			if (task == null)
				return;			
			undoArgs.Fields.Do(f =>
			{
				var currentField = task.Field(f.Name);

				if (currentField == null)
				{
					currentField = new TaskField();
					currentField.Id = f.Id;
					currentField.Name = f.Name;
					currentField.TaskId = undoArgs.TaskId;
					currentField.Type = f.Type;
					currentField.Value = f.Value;
					currentField.ShowOnCard = f.ShowOnCard;
					currentField.AllowHtml = f.AllowHtml;

					task.Fields.Add(currentField);
					context.GetRepository<TaskField>().Add(currentField);
				}
				else
				{
					currentField.Value = f.Value;
					currentField.Type = f.Type;
					currentField.AllowHtml = f.AllowHtml;
                    currentField.ShowOnCard = f.ShowOnCard;
				}					
			});
			// ToList takes a copy so that fields can be removed while iterating. With a snapshot
			// of A and B and a task now holding A and C, A is restored, B is re-added with its old
			// id and C is deleted.
			task.Fields.ToList().Do(f =>
			{
				if (!undoArgs.Fields.Any(rf => rf.Name.Equals(f.Name)))
				{
					task.Fields.Remove(f);
					context.GetRepository<TaskField>().Delete(f);
				}
			});
		}
    }
}
