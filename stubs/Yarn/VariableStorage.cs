// Stand-in for Yarn Spinner's Yarn.VariableStorage (where the dialogue reads and writes its $variables).
namespace Yarn
{
    public interface VariableStorage
    {
        void SetValue(string variableName, Value value);
        Value GetValue(string variableName);
    }
}
