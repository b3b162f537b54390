/// <summary>
/// Pairs a graph root with one node for a stage selection.
/// </summary>
public class StageSelectEvent
{
	public StageGraphRoot   root;
	public StageGraphNode   node;
}
