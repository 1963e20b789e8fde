using System.IO;

/// <summary>
/// Placeholder until the profile screen is written.
/// </summary>
public class SaveDemoHost
{
    TextWriter output;
    public SaveDemoHost(TextWriter output) { this.output = output; }
    public void Start(string dataPath) { }
    public void Execute(string line) { }
}
