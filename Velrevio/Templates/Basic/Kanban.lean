<Board Name="Kanban" AreRowsTimebound="false" StoryComplexity="true" StoryHours="true" TaskComplexity="true" TaskHours="true" ShowGoals="true">
  <Section Name="Work" AllowSubtasks="false" Limit="(null)">
    <Lane Name="To do" ShowInMyTasks="true" Columns="1" LaneState="1" Limit="(null)" Queue="0">
      <Column IsQueue="false" />
    </Lane>
    <Lane Name="In progress" ShowInMyTasks="true" Columns="1" LaneState="2" Limit="(null)" Queue="1">
      <Column IsQueue="false" />
      <Column IsQueue="true" />
    </Lane>
    <Lane Name="Done" ShowInMyTasks="false" Columns="1" LaneState="3" Limit="(null)" Queue="0">
      <Column IsQueue="false" />
    </Lane>
  </Section>
  <Row Name="Tasks" />
</Board>
