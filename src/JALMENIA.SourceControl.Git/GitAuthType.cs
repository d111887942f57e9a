/*
 * Names three Git authentication kinds: Password is 0, Token 1 and OAuth 2.
 */
namespace JALMENIA.SourceControl.Git
{
    public enum GitAuthType
    {
        Password,
        Token,
        OAuth
    }
}
