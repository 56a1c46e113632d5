/*
 * Lists the two gender values, male and female, declared in lowercase.
 */
namespace LorroRa
{
    public enum Gender
    {
        male,
        female
    }
}
